/*
 * Swaps team-colourable shared materials on a set of renderers for coloured copies.
 * HandleRenderers first fixes the night multiplier and skips tagged renderers, non-mesh renderers
 * and excluded materials. A material that is already a coloured copy is mapped back to its
 * original through TeamColourUtility's shared dictionary. The handler then reuses the cached copy
 * of that original, or clones it, lets the subclass's ColourMaterial tint the clone, and records
 * it in both its own cache and the shared reverse map. CleanUp destroys every copy this handler
 * made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Simulation.TeamColouring
{
	public abstract class TeamColourHandler
	{
		/// <summary>
		/// Keyed by the original material, so all renderers sharing one original receive the same
		/// copy. The values are the copies that CleanUp destroys.
		/// </summary>
		private readonly Dictionary<Material, Material> _materialCache = new Dictionary<Material, Material>();

        /// <summary>
        /// Reset to 1, or to 1.3957 in night battles, at the start of every HandleRenderers call.
        /// Subclasses read it inside ColourMaterial.
        /// </summary>
        protected float nightMult;
		//this should only be called once for each team (friendly and enemy)
		//try and avoid calling it multiple times!
		public void HandleRenderers(Renderer[] renderers, int teamId)
		{
			nightMult = 1;
			if (LobbyClientUnity.nightBattle)
			{
				nightMult = 1.3957f;
			}
			for (int i = 0, iMax = renderers.Length; i < iMax; i++)
			{
				Renderer renderer = renderers[i];

				if (CustomTags.Instance != null &&
				    CustomTags.Instance.CompareTag(renderer.gameObject, CustomTagEnum.DontTeamColor))
					continue;

				if (!(renderer is MeshRenderer || renderer is SkinnedMeshRenderer))
					continue;

				// Replacements go into this array and reach the renderer only when it is assigned
				// back after the loop.
				var materials = renderer.sharedMaterials;

				bool changedMaterial = false;

				for (int x = 0; x < renderer.sharedMaterials.Length; x++)
				{
					Material m = renderer.sharedMaterials[x];

					if (renderer == null || m == null || m.shader == null)
						continue;

					if (IsMaterialBlacklisted(m))
						continue;

					if (StringUtil.EndsWithIgnoreCase(m.name, Strings.NoTeamColor))
						continue;

					switch (m.shader.name)
					{
						case "Robocraft/Custom Glow":
						case "Robocraft Cube Shader":
						case "Robocraft/FusionTower":
						case "Robocraft Beam Shader":
						case "Robocraft/Custom Glow no normal":
						case "Robocraft/Reflective/Bumped Specular Texture":
						case "Robocraft/Transparent/Damaged Glass Cubes":
						case "Reflective/Bumped Specular":
						case "Robocraft/RC Fusion Shield":
						case "Transparent/Bumped Specular":
						case "Robocraft/Protonium Crystal":
						case "Robocraft/LOD1":
						case "Shield_Glow":
						case "Tesla Blade":
						case "Self-Illumin/Diffuse":
						case "Transparent/Specular":
						case "Particles/Additive Clipsafe Beam":
							changedMaterial = true;
							
							Material originalMat;
							// A renderer coloured earlier holds a copy. Swapping it back to the
							// original means a copy is never copied and the cache stays keyed by
							// originals.
							if (TeamColourUtility.teamColouredToOriginalMatDict.TryGetValue(m, out originalMat))
								m = originalMat;

							Material mat;

							// The first time an original is seen, it is cloned, tinted and stored.
							// Later hits reuse that copy without calling ColourMaterial again.
							if (!_materialCache.TryGetValue(m, out mat))
							{
								Material newMat = new Material(m);
								// Enemy radar glow copies take a replacement texture for both the
								// main and mask slots, but only when the RadarGlow bundle is
								// present.
								if (newMat.name.StartsWith("RC_Cube_EnemyRadar_Glow") && AssetBundleContainer.HasBundle("RadarGlow"))
								{
									var tex = AssetBundleContainer.LoadTexture("RC15_RadarGlowTexNew", "RadarGlow");
									newMat.SetTexture("_MainTex", tex);
									newMat.SetTexture("_MaskTex", tex);
								}

								ColourMaterial(newMat, m.shader.name, teamId);
								var originalMaterial = m;
								materials[x] = newMat;
								_materialCache.Add(originalMaterial, newMat);
								// The reverse entry lets later calls from any handler recognise
								// this copy and map it back to its original.
								TeamColourUtility.teamColouredToOriginalMatDict.Add(newMat, originalMaterial);
							}
							else
							{
								materials[x] = mat;
							}
							break;
					}
				}
				// Renderers are written back only if at least one material used a listed shader. A
				// renderer whose materials were all skipped is left as it was.
				if (changedMaterial)
				{
					renderer.sharedMaterials = materials;
				}
			}
		}

		internal void CleanUp()
		{
			Log(string.Format("  {0} materials cleaned: {1}", GetType().Name, _materialCache.Count));
			// Only the copies are destroyed; the original materials are untouched.
			foreach (Material m in _materialCache.Values)
				UnityEngine.Object.Destroy(m);
		}

		protected abstract void ColourMaterial(Material material, string shaderName, int teamId);

		private bool IsMaterialBlacklisted(Material mat)
		{
			var name = mat.name;
			// RC_Batfoil_Sim is the only name excluded here. Every other name returns false.
			switch (name)
			{
				case "RC_Batfoil_Sim":
					return true;
				default:
					return false;
			}
		}

		private void Log(string t) { Utility.Console.Log(t); }
	}
}
