namespace CustomClasses.UI
{
    /// <summary>
    /// Describes how enemy players are displayed in the radar minimap.
    /// Contains configuration sprite names and atlas data.
    /// </summary>
    internal static class MinimapViewSpritesData
    {
        /// <summary>
        /// Height difference used to choose between the same-height, above and below markers.
        /// </summary>
        public static readonly float SpriteHeightDelta = 10.0F;
        public static readonly string AtlasBundle = "MinimapAtlasNew";
        public static readonly string AtlasName = "MinimapAtlas";
        public static readonly string Sprite_SameHeight = "GUI_MinimapHex_SameHeight";
        public static readonly string Sprite_Below = "GUI_MinimapHex_Below";
        public static readonly string Sprite_Above = "GUI_MinimapHex_Above";
        /// <summary>
        /// Shown when the wanted sprite cannot be loaded.
        /// </summary>
        public static readonly string FallbackSprite = "Loading_hexagon";
    }
}
