/*
 * Writes green team-colour values into a material's shader properties, choosing what to write by
 * exact shader name, with the same palette whatever teamId is. ColourMaterial overrides a
 * TeamColourHandler method; each case sets one or two colour properties, several scaled by
 * base.nightMult, and some cases check the material name first. Shader names not listed reach the
 * default case, which writes the glass colour.
 */
using System;
using UnityEngine;

namespace Simulation.TeamColouring
{
	internal class MaterialTeamColourHandlerHalloweenGreen : TeamColourHandler
	{
		protected override void ColourMaterial(Material material, string shaderName, int teamId)
		{
			string text = shaderName;
			// Matching is exact and case-sensitive, and the five shaders below share one branch.
			// Unity's Color * float scales alpha as well, so _AltColor becomes (0.48, 2.046, 0,
			// 3).
			switch (text)
			{
			case "Robocraft/Reflective/Bumped Specular Texture":
			case "Robocraft/Custom Glow no normal":
			case "Robocraft/Custom Glow":
			case "Robocraft Cube Shader":
			case "Robocraft/LOD1":
				material.SetColor("_GlowCol", MaterialTeamColourHandlerHalloweenGreen.DefaultColour * 1.1f * base.nightMult);
				material.SetColor("_AltColor", MaterialTeamColourHandlerHalloweenGreen.DefaultColour * 3f);
				break;
			case "Shield_Glow":
			{
				// A material whose name contains Nanobots gets only _GlowColor at twice
				// NanoColour. Any other material gets both _FlowColor and _GlowColor.
				bool flag = material.name.Contains("Nanobots");
				if (flag)
				{
					material.SetColor("_GlowColor", MaterialTeamColourHandlerHalloweenGreen.NanoColour * 2f);
				}
				else
				{
					material.SetColor("_FlowColor", new Color(0f, 1f, 0f));
					material.SetColor("_GlowColor", MaterialTeamColourHandlerHalloweenGreen.DefaultColour);
				}
				break;
			}
			case "Tesla Blade":
				material.SetColor("_Color", new Color(0.2f, 0.634f, 0f, 1f));
				break;
			case "Transparent/Specular":
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.GlassColour);
				break;
			case "Self-Illumin/Diffuse":
				// Materials whose name begins with Neon_blue are left unchanged.
				if (!material.name.StartsWith("Neon_blue"))
				{
					material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.DefaultColour * 0.9f * base.nightMult);
				}
				break;
			case "Reflective/Bumped Specular":
				// Only names listed in TeamColourStatics, or names ending in TeamColorable, are
				// recoloured. Other materials with this shader keep their current colour.
				if (TeamColourStatics.ReflectiveBumpedSpecularValidNames.Contains(material.name) || material.name.EndsWith("TeamColorable"))
				{
					material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.DefaultColour * 0.9f);
				}
				break;
			case "Robocraft/Protonium Crystal":
				// nightMult is applied twice, so the colour scales with its square.
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.ProtoniumColour * 1.067f * base.nightMult * base.nightMult);
				break;
			case "Robocraft/FusionTower":
				material.SetColor("_GlowCol", MaterialTeamColourHandlerHalloweenGreen.BaseColour * 1.125f * base.nightMult);
				break;
			case "Robocraft/RC Fusion Shield":
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.BaseColour * 1.2f * base.nightMult);
				break;
			case "Robocraft Beam Shader":
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.BaseColour * 1.125f * base.nightMult);
				break;
			case "Particles/Additive Clipsafe Beam":
			{
				bool flag2 = material.name.Contains("BEAM");
				if (flag2)
				{
					material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.BaseColour * 1.125f * base.nightMult);
				}
				break;
			}
			default:
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenGreen.GlassColour);
				material.SetColor("_GlassColor", MaterialTeamColourHandlerHalloweenGreen.GlassColour);
				break;
			}
		}

		private static readonly Color DefaultColour = new Color(0.16f, 0.682f, 0f);

		private static readonly Color GlassColour = new Color(0.114f, 0.5f, 0f, 0.435f);

		private static readonly Color NanoColour = new Color(0.2f, 0.862f, 0f, 1f);

		private static readonly Color ProtoniumColour = new Color(0.284f, 0.79f, 0.127f, 1f);

		/// <summary>
		/// Static initializers run in textual order, so DefaultColour must stay declared above this
		/// field. If it were moved below, this field would copy a default Color.
		/// </summary>
		private static readonly Color BaseColour = MaterialTeamColourHandlerHalloweenGreen.DefaultColour;
	}
}
