namespace CustomClasses.Simulation
{
    /// <summary>
    /// Player modifier ids; each stat has its own block of ten thousand (speed 120000, ceiling
    /// 130000, drag 140000).
    /// </summary>
    internal static class ModifierId
    {
        public const int REPAIR_POINT = 150000;
    }
}
