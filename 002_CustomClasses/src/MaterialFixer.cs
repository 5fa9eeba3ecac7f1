/*
 * Adjusts bundled materials in place. Friction on two physic materials is set on every call, while
 * shader and colour changes on cube-type materials happen only on the first call. Every step sits
 * inside one try block, so a failing step stops the remaining changes and logs the exception, and
 * the run is still marked as done.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

internal static class MaterialFixer
{
	internal static void Run()
	{
		try
		{
			PhysicMaterial child = AssetBundleContainer.LoadPhysicMaterial("ICE_Ice", "IceLake");
			PhysicMaterial child2 = AssetBundleContainer.LoadPhysicMaterial("ICE_Snow", "Neptune2_TunnelSection");
			// These are set before the _hasRan check, so the friction values are reapplied on each
			// call.
			child.dynamicFriction = 0.33f;
			child.staticFriction = 0.33f;
			child2.dynamicFriction = 0.8f;
			child2.staticFriction = 0.8f;
			if (MaterialFixer._hasRan)
			{
				return;
			}
			Material material = AssetBundleContainer.LoadMaterial("RC_Electroplate_Texture", "CubeTypeList");
			Material material2 = AssetBundleContainer.LoadMaterial("RC_Megaplate_Texture", "CubeTypeList");
			Shader shader = AssetBundleContainer.GetShader("Robocraft/Custom Glow no normal");
			if (shader == null)
			{
				Utility.Console.LogError("Could not find shader Robocraft/Custom Glow no normal");
			}
			else
			{
				material.shader = shader;
				// Scaling by a float scales alpha too: Color.white * 0.9f is (0.9, 0.9, 0.9, 0.9).
				material.SetColor("_Color", Color.white * 0.9f);
				material2.shader = shader;
				material2.SetColor("_Color", Color.white * 0.89f);
			}
			Material material3 = AssetBundleContainer.LoadMaterial("RC_ElectroTest underside", "CubeTypeList");
			material3.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Specular");
			// Halfway between white and cyan, which is (0.5, 1, 1, 1).
			material3.SetColor("_SpecColor", Color.Lerp(Color.white, Color.cyan, 0.5f));
			Material material4 = AssetBundleContainer.LoadMaterial("RC_Helium", "CubeTypeList");
			material4.name += Strings.NoTeamColor;
			material4.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Bumped Specular Texture");
			material4.SetColor("_GlowCol", Color.black);
			material4 = AssetBundleContainer.LoadMaterial("RC_Helium_Build", "CubeTypeList");
			material4.shader = AssetBundleContainer.GetShader("Robocraft/Reflective/Bumped Specular Texture");
			material4.SetColor("_GlowCol", Color.black);
			string[] array = new string[]
			{
				"Vaportrail_Glow",
				"RC_TX_Wheel_Glow",
				"RC_TX_SMG_Glow",
				"RC_SMG_Sim",
				"RC_Nano_Diffuse_sim",
				"RC_Radar_Jammer_Glow",
				"RC_Radar_Receiver_Glow 1",
				"TX_Hover_Sim"
			};
			foreach (string name in array)
			{
				Material material5 = AssetBundleContainer.LoadMaterial(name, "CubeTypeList");
				// Every listed material gets the same shader as the two electroplate materials
				// above.
				material5.shader = shader;
			}
			if (MaterialFixer.useMagentaNeutralProtonium)
			{
				Material material6 = AssetBundleContainer.LoadMaterial("RC_ProtoniumCrystal", "CubeTypeList");
				Material material7 = (Material)Resources.Load("RC_protonium_combined_body");
				// (0.92, 0.109, 1, 1) * 0.9 gives about (0.828, 0.098, 0.9, 0.9). The crystal
				// material comes from the bundle and the body material from Resources.
				Color color = MaterialFixer.magentaProtoniumColor * 0.9f;
				material6.SetColor("_Color", color);
				material7.SetColor("_Color", color);
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		// This sits outside the try, so it is set even when an exception cut the run short.
		MaterialFixer._hasRan = true;
	}

	public static readonly bool useMagentaNeutralProtonium = true;

	public static readonly Color magentaProtoniumColor = new Color(0.92f, 0.109f, 1f, 1f);

	private static bool _hasRan = false;
}
