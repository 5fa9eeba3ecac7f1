/*
 * Runs on a power-up prefab and prepares it for recolouring. Awake collects per-instance copies of
 * the symbol and optional shield materials, plus the child light and all child particle systems.
 * PowerUpInstance then calls SetColor, SetLightSize and SetSymbolMesh, which work only on what
 * Awake gathered. OnDestroy destroys the material copies.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CustomClasses.PowerUps
{
    internal class PowerUpVisual : MonoBehaviour
    {
        [SerializeField]
        private float _meshVisibilityRange;

        [SerializeField]
        private MeshFilter _symbolMeshFilter;

        [SerializeField]
        private MeshRenderer _shieldSphereRenderer;

        private ParticleSystem[] _particleSysToRecolor;
        private Light _light;

        private List<Material> _materialsToRecolor = new List<Material>();

        private Vector3 _originalMeshScale;

        private void Awake()
        {
            // Captured so SetSymbolMesh scales relative to the prefab's scale instead of
            // compounding earlier calls.
            _originalMeshScale = _symbolMeshFilter.transform.localScale;

            var rend = _symbolMeshFilter.GetComponent<MeshRenderer>();
            // Renderer.material returns this renderer's own copy, so recolouring leaves the shared
            // asset untouched, and OnDestroy must free the copy.
            _materialsToRecolor.Add(rend.material);

            // Init shield sphere visual - it may not be set
            if (_shieldSphereRenderer != null)
            {
                // The shield material gets the shield shader from the asset bundle before it is
                // recoloured along with the symbol.
                var shieldSphereMat = _shieldSphereRenderer.material;
                shieldSphereMat.shader = AssetBundleContainer.GetShader("Robocraft/RC Fusion Shield");
                _materialsToRecolor.Add(shieldSphereMat);
            }

            _light = gameObject.GetComponentInChildren<Light>();
            if (_light != null)
            {
                // The light is kept only at quality level index 3 or higher; disabled lights are
                // still recoloured and resized.
                _light.gameObject.SetActive(QualitySettings.GetQualityLevel() >= 3);
            }

            _particleSysToRecolor = gameObject.GetComponentsInChildren<ParticleSystem>();
        }

        /// <summary>
        /// Changes symbol mesh
        /// </summary>
        public void SetSymbolMesh(Mesh mesh, float meshScale = 1f)
        {
            _symbolMeshFilter.sharedMesh = mesh;
            // A meshScale of 2 doubles the original scale; repeated calls do not accumulate.
            _symbolMeshFilter.transform.localScale = _originalMeshScale * meshScale;
        }

        public void SetColor(Color color, Color particleColor)
        {
            foreach (var mat in _materialsToRecolor)
            {
                mat.SetColor("_Color", color);
            }

            if (_particleSysToRecolor != null)
            {
                foreach (var particleSys in _particleSysToRecolor)
                {
                    // Particles and the light use the particle colour, while the materials use the
                    // main colour.
                    particleSys.startColor = particleColor;
                }
            }

            if (_light != null)
            {
                _light.color = particleColor;
            }
        }

        public void SetLightSize(float size)
        {
            if (_light != null)
            {
                // This multiplies the current range, so repeated calls compound. Intensity shrinks
                // only below size 1: size 0.5 halves both range and intensity, while size 2
                // doubles only the range.
                _light.range *= size;
                if (size < 1f)
                {
                    _light.intensity *= size;
                }
            }
        }

        private void OnDestroy()
        {
            foreach (var mat in _materialsToRecolor)
            {
                // These are the copies created through .material, which Unity does not free with
                // the object.
                Destroy(mat);
            }
            _materialsToRecolor.Clear();
        }
    }
}
