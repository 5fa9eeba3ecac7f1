/*
 * Blue palette for team colouring. Given a fresh material copy from the base class, it sets the
 * glow, alternate, main or glass colour according to shader name. Radar, electroplate, nanobot and
 * neon materials are handled separately. Both beam shaders are left untouched, and nightMult from
 * the base class brightens most self-lit colours in night battles.
 */
using UnityEngine;

namespace Simulation.TeamColouring
{
    public class MaterialTeamColourHandlerBlue : TeamColourHandler
    {
        /// <summary>
        /// Base tints that are later multiplied by brightness factors and nightMult: the first for
        /// protonium crystals, the second for the fusion tower glow.
        /// </summary>
        private static readonly Color ProtoniumAllyColour = new Color(0f, 0.39f, 1f, 1.0f);
        private static readonly Color BaseAllyColour = new Color(0f, 0.38f, 0.99f, 1.0f);
        protected override void ColourMaterial(Material material, string shaderName, int teamId)
		{
			switch (shaderName)
			{
				case "Robocraft/Reflective/Bumped Specular Texture":
				case "Robocraft/Custom Glow no normal":
				case "Robocraft/Custom Glow":
				case "Robocraft Cube Shader":
				case "Robocraft/LOD1":
					// The same blue hue is used at three strengths. Radar glow is 2.4/4.0,
					// electroplate is 1.1/2, and everything else is 1.25/3.5. nightMult applies
					// only to the glow.
					if (material.name.StartsWith("RC_Radar_Receiver_Glow 1"))
					{
                        material.SetColor("_GlowCol", new Color(0.0000f, 0.43100f, 1.0000f) * 2.4f * nightMult);
                        material.SetColor("_AltColor", new Color(0.0000f, 0.43100f, 1.0000f) * 4.0f);
					}
					else if (material.name.StartsWith("RC_Electroplate_Texture"))
					{
						material.SetColor("_GlowCol", new Color(0.0000f, 0.43100f, 1.0000f) * 1.1f * nightMult);
						material.SetColor("_AltColor", new Color(0.0000f, 0.43100f, 1.0000f) * 2f);
					}
					else
					{
                        material.SetColor("_GlowCol", new Color(0.0000f, 0.43100f, 1.0000f) * 1.25f * nightMult);
                        material.SetColor("_AltColor", new Color(0.0000f, 0.43100f, 1.0000f) * 3.5f);
					}
					break;
				case "Shield_Glow":
					if (material.name.Contains("Nanobots"))
					{
                        material.SetColor("_GlowColor", new Color(0.0000f, 0.6000f, 1.0000f) * 2.0f);
					}
					else
					{
                        material.SetColor("_GlowColor", new Color(0.19215f, 0.49700f, 1.0000f));
					}
					break;
				case "Tesla Blade":
					material.SetColor("_Color", new Color(0.45f, 0.75f, 0.905f, 1.0f));
					break;
				//Team colouring for v227 textures
				case "Transparent/Specular":
					material.SetColor("_Color", new Color(0.0f, 0.58041954f, 1.0f, 0.274f));
					break;
				case "Self-Illumin/Diffuse":
                    // Materials whose names start with Neon_blue keep the colour they were copied
                    // with.
                    if (material.name.StartsWith("Neon_blue")) break;
					material.SetColor("_Color", new Color(0.0000f, 0.40000f, 0.8750f, 1.0000f) * 1.025f * nightMult);
					break;
				case "Reflective/Bumped Specular":
					if (TeamColourStatics.ReflectiveBumpedSpecularValidNames.Contains(material.name) ||
						material.name.EndsWith("TeamColorable") // Some parts which possibly should not be coloured, will need to be fixed on the asset side
						)
                    material.SetColor("_Color", new Color(0.0000f, 0.38378653f, 0.6120895f, 1.0000f));
					break;
				case "Robocraft/Protonium Crystal":
					// At night this becomes about 1.067 × 1.3957² ≈ 2.08 times the crystal tint.
					material.SetColor("_Color", ProtoniumAllyColour * 1.067f * nightMult * nightMult);
					break;
				case "Robocraft/FusionTower":
                    material.SetColor("_GlowCol", BaseAllyColour * 1.125f * nightMult);
					break;
				case "Robocraft/RC Fusion Shield":
					// A fixed light blue with no night scaling.
					material.SetColor("_Color", new Color(0f, 0.7843f, 1));
					break;
				case "Robocraft Beam Shader":
				// An empty case, so both beam shaders keep their copied colour instead of reaching
				// the default branch.
				case "Particles/Additive Clipsafe Beam":
					break;
				default:
					// The fallback for the remaining shaders the base class passes in, such as the
					// glass ones, with alpha 0.49 on both properties.
					material.SetColor("_Color", new Color(0.0f, 0.376f, 1.0f, 0.49f));
					material.SetColor("_GlassColor", new Color(0.0f, 0.376f, 1.0f, 0.49f));
					break;
			}
		}
	}
}
