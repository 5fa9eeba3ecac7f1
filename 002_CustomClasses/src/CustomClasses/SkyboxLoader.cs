/*
 * In Awake, builds a skybox material from the Mobile/Skybox shader, fills its six face textures
 * for the chosen SkyboxEnum, and installs it as the RenderSettings skybox. Each component creates
 * its own material and destroys it in OnDestroy.
 */
using System;
using UnityEngine;

namespace CustomClasses
{
    internal class SkyboxLoader : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector and read only in Awake, so later changes have no effect.
        /// </summary>
        public SkyboxEnum skybox;
        private Material _myMaterial;

        private void Awake()
        {
            // For an unhandled enum value, the error is logged and the material is still
            // installed, without textures.
            _myMaterial = new Material(AssetBundleContainer.GetShader("Mobile/Skybox"));
            switch (skybox)
            {
                case SkyboxEnum.Mars_01:
                    _myMaterial.SetTexture("_BackTex", AssetBundleContainer.LoadTexture("skybox_mars1CTF_back"));
                    _myMaterial.SetTexture("_FrontTex", AssetBundleContainer.LoadTexture("skybox_mars1CTF_front"));
                    _myMaterial.SetTexture("_LeftTex", AssetBundleContainer.LoadTexture("skybox_mars1CTF_left"));
                    _myMaterial.SetTexture("_RightTex", AssetBundleContainer.LoadTexture("skybox_mars1CTF_right"));
                    _myMaterial.SetTexture("_UpTex", AssetBundleContainer.LoadTexture("skybox_mars1CTF_up"));
                    _myMaterial.SetTexture("_DownTex", AssetBundleContainer.LoadTexture("skybox_mars1CTF_left"));
                    // A half texture scale means the down face samples only a quarter of its
                    // image.
                    _myMaterial.SetTextureScale("_DownTex", new Vector2(0.5f, 0.5f));
                    break;
                case SkyboxEnum.Neptune_02:
                    _myMaterial.SetTexture("_BackTex", AssetBundleContainer.LoadTexture("Sky_Neptune_S2_back"));
                    // Neptune faces use a 0.98 scale, sampling slightly less than the full texture
                    // on each axis.
                    _myMaterial.SetTextureScale("_BackTex", new Vector2(0.98f, 0.98f));
                    _myMaterial.SetTexture("_FrontTex", AssetBundleContainer.LoadTexture("Sky_Neptune_S2_front"));
                    _myMaterial.SetTextureScale("_FrontTex", new Vector2(0.98f, 0.98f));
                    _myMaterial.SetTexture("_LeftTex", AssetBundleContainer.LoadTexture("Sky_Neptune_S2_left"));
                    _myMaterial.SetTextureScale("_LeftTex", new Vector2(0.98f, 0.98f));
                    _myMaterial.SetTexture("_RightTex", AssetBundleContainer.LoadTexture("Sky_Neptune_S2_right"));
                    _myMaterial.SetTextureScale("_RightTex", new Vector2(0.98f, 0.98f));
                    _myMaterial.SetTexture("_UpTex", AssetBundleContainer.LoadTexture("Sky_Neptune_S2_up"));
                    _myMaterial.SetTextureScale("_UpTex", new Vector2(0.98f, 0.98f));
                    _myMaterial.SetTexture("_DownTex", AssetBundleContainer.LoadTexture("Sky_Neptune_S2_left"));
                    _myMaterial.SetTextureScale("_DownTex", new Vector2(0.5f, 0.5f));
                    break;
                default:
                    Utility.Console.LogError(string.Format("[{0}] Unimplemented SkyboxEnum: {1} !"
                        , GetType().Name, skybox));
                    break;
            }

            RenderSettings.skybox = _myMaterial;
        }

        private void OnDestroy()
        {
            // A material made with new is not freed with the component, so it is destroyed
            // explicitly here.
            Destroy(_myMaterial);
            _myMaterial = null;
        }
    }
}
