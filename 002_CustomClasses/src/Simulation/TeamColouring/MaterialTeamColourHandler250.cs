/*
 * Tints a team-specific material copy in an orange and yellow palette. The colour property and
 * value are chosen by shader name and, for some shaders, by material name. The base class sets
 * nightMult before calling, so most glow colours are scaled by 1.3957 in night battles and by 1
 * otherwise.
 */
using UnityEngine;

namespace Simulation.TeamColouring
{
    public class MaterialTeamColourHandler250 : TeamColourHandler
    {
        protected override void ColourMaterial(Material material, string shaderName, int teamId)
		{
			switch (shaderName)
			{
				case "Robocraft/Reflective/Bumped Specular Texture":
				case "Robocraft/Custom Glow no normal":
				case "Robocraft/Custom Glow":
				case "Robocraft/LOD1":
					// Electroplate materials get a more orange glow. For example, _GlowCol is
					// (0.95, 0.3, 0) × 1.25 = (1.1875, 0.375, 0), which exceeds 1 on red.
					if (material.name.StartsWith("RC_Electroplate_Texture"))
					{
						material.SetColor("_GlowCol", new Color(0.95f, 0.3f, 0.0f) * 1.25f);
                        // In this branch the night multiplier scales _AltColor, while the other
                        // branch applies it to _GlowCol.
                        material.SetColor("_AltColor", new Color(0.95f, 0.4f, 0.0f) * 1.25f * nightMult);
					}
					else
					{
						material.SetColor("_GlowCol", new Color(0.90f, 0.76f, 0f) * nightMult);
                        material.SetColor("_AltColor", new Color(0.90f, 0.6f, 0.0f) * 5f);
					}
					break;
				case "Robocraft Cube Shader":
					material.SetColor("_GlowCol", new Color(0.9f, 0.76f, 0f));
					material.SetColor("_AltColor", new Color(0.90f, 0.6f, 0.0f) * 5f);
					break;
				case "Shield_Glow":
					if (material.name.Contains("Nanobots"))
					{
						material.SetColor("_GlowColor", new Color(0.89f, 0.428f, 0.0f) * 2.0f);
					}
					else
					{
						material.SetColor("_GlowColor", new Color(0.9f, 0.76f, 0f));
					}
					break;
				case "Tesla Blade":
					material.SetColor("_Color", new Color(0.9f, 0.6f, 0.15f));
					break;
				//Team colouring for v227 textures
				case "Transparent/Specular":
					// The fourth component gives this transparent shader an alpha of 0.3.
					material.SetColor("_Color", new Color(1.0f, 0.7f, 0.0f, 0.3f));
					break;
				case "Self-Illumin/Diffuse":
					material.SetColor("_Color", new Color(1f, 0.5f, 0f, 1f) * 1.025f * nightMult);
					break;
				case "Reflective/Bumped Specular":
					// Only materials in the shared name list, or whose names end in TeamColorable,
					// are tinted. All others keep the colour of the uncoloured copy.
					if (TeamColourStatics.ReflectiveBumpedSpecularValidNames.Contains(material.name) ||
						material.name.EndsWith("TeamColorable") // Some parts which possibly should not be colored, will need to be fixed on the asset side
						)
						material.SetColor("_Color", new Color(1f, 0.5f, 0f, 1f));
					break;
				case "Robocraft/Protonium Crystal":
					// nightMult is applied twice, so at night the factor is 1.067 × 1.3957² ≈
					// 2.08.
					material.SetColor("_Color", new Color(0.9f, 0.667f, 0.0f) * 1.067f * nightMult * nightMult);
					break;
				case "Robocraft/FusionTower":
					material.SetColor("_GlowCol", new Color(0.9f, 0.45f, 0.0f) * 1.125f * nightMult);
					break;
				case "Robocraft/RC Fusion Shield":
				case "Robocraft Beam Shader":
					material.SetColor("_Color", new Color(0.9f, 0.45f, 0.0f) * 1.2f * nightMult);
					break;
				case "Particles/Additive Clipsafe Beam":
					// Only materials with BEAM in their name change. Other materials on this
					// shader stay as copied.
					if (material.name.Contains("BEAM"))
						material.SetColor("_Color", new Color(0.9f, 0.45f, 0.0f) * 1.2f * nightMult);
					break;
				// Covers shaders that the base class accepts but that are not listed here, such as
				// the two transparent glass ones. They get colour and glass colour with alpha
				// 0.42.
				default:
					material.SetColor("_Color", new Color(0.8f, 0.670f, 0f, 0.42f));
					material.SetColor("_GlassColor", new Color(0.95f, 0.67f, 0f, 0.42f));
					break;
			}
		}
	}
}
