/*
 * Clones the main camera as a child of it and points the clone at a screen-sized render texture
 * with a 24-bit depth buffer. That texture becomes the main texture of the RenderTextureMat
 * material from the Graphics bundle.
 */
using Svelto.Context;
using UnityEngine;

namespace CustomClasses
{
    class CameraRenderTexture : IWaitForFrameworkInitialization
    {
        public RenderTexture _renderTex;

        public void OnFrameworkInitialized()
        {
            var cam = Camera.main;

            var cam2    = (Object.Instantiate(cam.gameObject) as GameObject).GetComponent<Camera>();
            cam2.transform.SetParent(cam.transform);

            _renderTex = new RenderTexture(Screen.width, Screen.height, 24);

            cam2.targetTexture = _renderTex;

            var mat = AssetBundleContainer.LoadMaterial("RenderTextureMat", "Graphics");

            mat.mainTexture = _renderTex;

            Utility.Console.Log(string.Format("Main texture set to {0}", _renderTex));
        }
    }
}
