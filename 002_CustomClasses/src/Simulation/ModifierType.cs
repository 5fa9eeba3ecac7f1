namespace Simulation
{
    /// <summary>
    /// Player modifier ids read as plain ints from the PlayerModifierContainer.
    /// </summary>
    internal static class ModifierType
    {
        public const int DragModifier = 140000;
    }
}
