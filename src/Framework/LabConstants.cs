namespace NDVLab.LabFramework
{
    public static class LabConstants
    {
        /// <summary>Folder of the element resources inside a bundle package such as "GenernalResource".</summary>
        public const string EleResourceName = "ElementResource";
    }
}
