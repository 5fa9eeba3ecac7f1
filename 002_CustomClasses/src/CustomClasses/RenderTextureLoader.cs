/*
 * At Start, loads the RenderTextureMat material from the Graphics bundle and assigns it to the
 * chosen renderer.
 */
using UnityEngine;

namespace CustomClasses
{
    public class RenderTextureLoader : MonoBehaviour
    {
        public Renderer rendererForMaterial;

        private void Start()
        {
            rendererForMaterial.material = AssetBundleContainer.LoadMaterial("RenderTextureMat", "Graphics");
        }
    }
}
