namespace CustomClasses.Utils
{
    static class CubeIconUtility
    {
        /// <summary>Returns true if the icon with the given id needs to be pixel sized. Returns false if an icon with the given id must not be pixel sized (e.g. because it's cut off if it is).</summary>
        public static bool ShouldMakePixelPerfect(uint id)
        {
            // Check for double healed icons as their previous pixel perfection messes with the collider causing it not to fit.
            bool isDoubleHealedIcon = id == 420691 ||
                                      id == 420692 ||
                                      id == 420693 ||
                                      id == 420694 ||
                                      id == 420695 ||
                                      id == 420696 ||
                                      id == 420697;

            return !isDoubleHealedIcon;
        }
    }
}
