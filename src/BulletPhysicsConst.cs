namespace VLabGeneralAbility
{
    /// <summary>
    /// Mutable statics; changes affect every shape created afterwards.
    /// </summary>
    public static class BulletPhysicsConst
    {
        /// <summary>
        /// 用于Unity转化为Bullet时的缩放比例
        /// </summary>
        public static float WORLD_SCALE = 100f;
        /// <summary>
        /// 重力系数
        /// </summary>
        public static float GRAVITY = 30f;
    }
}
