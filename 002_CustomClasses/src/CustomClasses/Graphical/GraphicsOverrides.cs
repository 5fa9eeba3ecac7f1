/*
 * Applies graphics overrides that depend on the quality level, at framework start and whenever
 * OnApply is called. The shadow distance comes from a per-level table. Shaders on the helium and
 * thruster materials from the cube-type bundle are swapped for cheaper or richer variants.
 */
using Svelto.Context;
using System;
using UnityEngine;
using CustomClasses;

namespace CustomClasses.Graphical
{
	internal class GraphicsOverrides : IWaitForFrameworkInitialization
	{
		readonly string[] _glowNormalShaderSwap = new string[]
		{
			"RC_Thruster_T1-2",
			"RC_Thruster_T3-4",
			"RC_Thruster_T5-6",
			"RC_Thruster_T7-8",
			"RC_Thruster_T9-10"
		};

		/// <summary>
		/// This table is indexed directly by quality level, so levels 0 to 5 are valid; for
		/// example, level 2 gives a 50-unit shadow distance.
		/// </summary>
		readonly int[] _shadowDistances = new int[]
		{
			0,
			30,
			50,
			100,
			150,
			250
		};

		const int QUALITY_LEVELS = 6;

		const string kTypeListBundle = "CubeTypeList";

		public void OnFrameworkInitialized()
		{
			int qualityLevel = QualitySettingsUtility.qualityLevel;
			OnApply(qualityLevel);
		}

		internal void OnApply(int qualityLevel)
		{
			// ApplyShadows runs outside the try, so an out-of-range level throws out of OnApply,
			// while material failures are only logged.
			ApplyShadows(qualityLevel);
			try
			{
				ApplyToMaterials(qualityLevel);
			}
			catch(Exception ex)
			{
				Utility.Console.LogError(ex);
			}
		}

		void ApplyShadows(int quality)
		{
			float curDist = QualitySettings.shadowDistance;
			int distAtQuality = _shadowDistances[quality];
			if(curDist != distAtQuality)
			{
				Utility.Console.Log($"Overriding shadow distance: {distAtQuality}");
				QualitySettings.shadowDistance = distAtQuality;
			}
		}

		void ApplyToMaterials(int quality)
		{
			// Levels 0–2 get the plain reflective specular helium shader and 3 and up get the
			// bumped one. Thrusters lose their normal-mapped glow only below level 2, so level 2
			// mixes the cheap helium with the full glow.
			if(quality < 3)
			{
				Material mat1 = AssetBundleContainer.LoadMaterial("RC_Helium", kTypeListBundle);
				mat1.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Specular"); // low quality specular
				mat1 = AssetBundleContainer.LoadMaterial("RC_Helium_Build", kTypeListBundle);
				mat1.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Specular"); // low quality specular
			}
			else
			{
				Material mat1 = AssetBundleContainer.LoadMaterial("RC_Helium", kTypeListBundle);
				mat1.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Bumped Specular Texture");
				mat1 = AssetBundleContainer.LoadMaterial("RC_Helium_Build", kTypeListBundle);
				mat1.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Bumped Specular Texture");
			}

			for(int i = 0, j = _glowNormalShaderSwap.Length; i < j; i++)
			{
				Material mat = AssetBundleContainer.LoadMaterial(_glowNormalShaderSwap[i], kTypeListBundle);
				if(quality < 2)
				{
					mat.shader = AssetBundleContainer.GetShader("Robocraft/Custom Glow no normal");
				}
				else
				{
					mat.shader = AssetBundleContainer.GetShader("Robocraft/Custom Glow");
				}
			}
		}
	}
}
