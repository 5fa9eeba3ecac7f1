/*
 * Red palette for team colouring. It sets the glow, alternate, main or glass colour of a fresh
 * material copy according to shader name and, for some shaders, material name. It follows the blue
 * handler's layout but has no separate electroplate branch. Beam shaders are skipped, and
 * nightMult from the base class brightens glow and self-lit colours during night battles.
 */
using UnityEngine;

namespace Simulation.TeamColouring
{
    public class MaterialTeamColourHandlerRed : TeamColourHandler
    {
        /// <summary>
        /// Base enemy tints for the crystal and fusion tower cases, scaled further at the point of
        /// use.
        /// </summary>
        private static readonly Color ProtoniumEnemyColour = new Color(0.86f, 0.057f, 0.057f, 1.0f);
        private static readonly Color BaseEnemyColour = new Color(1f, 0f, 0f, 1.0f);

        protected override void ColourMaterial(Material material, string shaderName, int teamId)
		{
			switch (shaderName)
			{
				case "Robocraft/Reflective/Bumped Specular Texture":
				case "Robocraft/Custom Glow no normal":
				case "Robocraft/Custom Glow":
				case "Robocraft Cube Shader":
				case "Robocraft/LOD1":
					// Radar receiver glow is stronger (2.4 against 1.25). Both branches use 4.0
					// for the alternate colour.
					if (material.name.StartsWith("RC_Radar_Receiver_Glow 1"))
					{
                        material.SetColor("_GlowCol", new Color(0.6120000f, 0.0000000f, 0.035f) * 2.4f * nightMult);
                        material.SetColor("_AltColor", new Color(0.6120000f, 0.0000000f, 0.035f) * 4.0f);
					}
					else
					{
                        material.SetColor("_GlowCol", new Color(0.6120000f, 0.0000000f, 0.035f) * 1.25f * nightMult);
                        material.SetColor("_AltColor", new Color(0.6120000f, 0.0000000f, 0.035f) * 4.0f);
					}
					break;
				case "Shield_Glow":
					if (material.name.Contains("Nanobots"))
					{
                        material.SetColor("_GlowColor", new Color(0.7500000f, 0.0000000f, 0.0000f, 1.0f) * 2.0f);
					}
					else
					{
						material.SetColor("_GlowColor", new Color(0.6120000f, 0.0000000f, 0.035f, 1.0f));
					}
					break;
				case "Tesla Blade":
					material.SetColor("_Color", new Color(0.875f, 0.27f, 0.27f));
					break;
				//Team colouring for v227 textures
				case "Transparent/Specular":
					material.SetColor("_Color", new Color(1.0f, 0f, 0f, 0.274f));
					break;
				case "Self-Illumin/Diffuse":
                    // Materials whose names start with Neon_blue keep their copied colour, as in
                    // the blue handler.
                    if (material.name.StartsWith("Neon_blue")) break;
					material.SetColor("_Color", new Color(0.58f, 0.0000000f, 0f, 1f) * 1.025f * nightMult);
					break;
				case "Reflective/Bumped Specular":
					if (TeamColourStatics.ReflectiveBumpedSpecularValidNames.Contains(material.name) ||
						material.name.EndsWith("TeamColorable") // Some parts which possibly should not be colored, will need to be fixed on the asset side
						)
						material.SetColor("_Color", new Color(0.58f, 0.0000000f, 0.0f, 1.0f));
					break;
				case "Robocraft/Protonium Crystal":
					// At night this gives 1.067 × 1.3957² ≈ 2.08 times the tint; for example, red
					// 0.86 becomes about 1.79.
					material.SetColor("_Color", ProtoniumEnemyColour * 1.067f * nightMult * nightMult);
					break;
				case "Robocraft/FusionTower":
                    material.SetColor("_GlowCol", BaseEnemyColour * 1.125f * nightMult);
					break;
				case "Robocraft/RC Fusion Shield":
                    // Color.red is (1, 0, 0, 1) and is not night-scaled.
                    material.SetColor("_Color", Color.red);
					break;
				case "Robocraft Beam Shader":
				case "Particles/Additive Clipsafe Beam":
					//Don't change the color of the beam it messes it up too much !
					break;
				default:
					// The fallback for the remaining shaders passed in, such as the glass ones,
					// with alpha 0.435.
					material.SetColor("_Color", new Color(0.506f, 0f, 0f, 0.435f));
					material.SetColor("_GlassColor", new Color(0.506f, 0, 0f, 0.435f));
					break;
			}
		}
	}
}
