namespace CustomClasses.UI
{
    /// <summary>
    /// Loads a sprite at runtime from a sprite atlas and sets it into the affected images.
    /// </summary>
    public class SpriteLoader : UnityEngine.MonoBehaviour
    {
        public enum SpriteAtlasType
        {
            UIAtlas
        }

        /// <summary>
        /// Images that receive the loaded sprite. If empty, the images on this object are used.
        /// </summary>
        public UnityEngine.UI.Image[] AffectedImages;
        /// <summary>
        /// Defines from which SpriteAtlas the sprite should be loaded.
        /// </summary>
        public SpriteAtlasType AtlasType;
        /// <summary>
        /// The name of the sprite inside the defined atlas.
        /// </summary>
        public string SpriteName;

        /// <summary>
        /// Setup phase.
        /// </summary>
        private void Start()
        {
            // if no images are assigned, use the images attached to this object
            if (AffectedImages == null || AffectedImages.Length == 0)
            {
                // GetComponents returns the Image components on this same object only, not on its
                // children.
                AffectedImages = GetComponents<UnityEngine.UI.Image>();
            }

            foreach (var image in AffectedImages)
            {
                // Only UIAtlas is handled; any other value leaves the images unchanged.
                switch (AtlasType)
                {
                    case SpriteAtlasType.UIAtlas:
                        image.sprite = SpriteConverter.SpriteConvert.ConvertToUnitySprite(SpriteName, UIAtlasUtility.UIAtlas);
                        break;
                }
            }
        }
    }
}
