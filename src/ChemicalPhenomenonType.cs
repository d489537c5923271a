namespace VLabGeneralAbility
{
    /// <summary>
    /// The phenomenon type ids of ChemicalPhenomenonManager.typeProcessorMap. Each field's name is the
    /// phenomenon's sound id (ResID) in the sound database, found from the id by reflection.
    /// </summary>
    public static class ChemicalPhenomenonType
    {
        public const int QiPao = 1;
        public const int YanWu = 2;
        public const int HuoYan = 3;
        public const int FaGuang = 4;
        public const int Movement = 5;
        public const int FeiTeng = 6;
        public const int QiPao3D = 7;
        public const int XuZhuangWu = 8;
        public const int Fog = 9;
        public const int OilYeDi = 10;
        public const int CustomSound = 98;
        public const int Custom = 99;
    }
}
