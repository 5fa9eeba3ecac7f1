/*
 * Hooks into framework start-up by running, through the task runner, a coroutine that waits a
 * quarter of a second.
 */
namespace CustomClasses
{
    using System.Collections;
    using System.Collections.Generic;
    using CustomClasses.Utils;
    using Svelto.Context;
    using UnityEngine;

    internal class ReflectiveLensProvider : IWaitForFrameworkInitialization
    {
        private static readonly string CubemapPropertyName = "_Cube";
        /// <summary>
        /// Static, so one cache is shared by every instance.
        /// </summary>
        private static readonly Dictionary<Material, Cubemap> cubemapCache = new Dictionary<Material, Cubemap>();

        public void OnFrameworkInitialized()
        {
            TaskRunner.Instance.Run(InitializeCubemap());
        }

        private IEnumerable InitializeCubemap()
        {
            yield return WaitCache.GetWait(.25f);
        }

        private void UpdateMaterial(Material mat)
        {
            // Assigns the current skybox material to the material's _Cube property.
            ReflectionUtils.SetProperty(mat, CubemapPropertyName, RenderSettings.skybox);
        }

        private Cubemap CreateCubemap(Material skyboxMaterial)
        {
            // Creates a cubemap of size 0 in ARGB32 format without mipmaps.
            var cubemap = new Cubemap(0, TextureFormat.ARGB32, false);

            return cubemap;
        }
    }
}
