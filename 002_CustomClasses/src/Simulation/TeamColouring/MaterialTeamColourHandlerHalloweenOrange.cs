/*
 * Writes orange team-colour values into a material's shader properties, choosing what to write by
 * exact shader name, with the same palette whatever teamId is. It has the same case layout as the
 * green handler, and several values are scaled by base.nightMult. Unlisted shader names fall to
 * the default case, which sets both _Color and _GlassColor to the glass colour.
 */
using System;
using UnityEngine;

namespace Simulation.TeamColouring
{
	public class MaterialTeamColourHandlerHalloweenOrange : TeamColourHandler
	{
		protected override void ColourMaterial(Material material, string shaderName, int teamId)
		{
			string text = shaderName;
			// The five shaders below share one branch. Because Color * float also scales alpha,
			// _AltColor comes out as (2.763, 0.939, 0.15, 3).
			switch (text)
			{
			case "Robocraft/Reflective/Bumped Specular Texture":
			case "Robocraft/Custom Glow no normal":
			case "Robocraft/Custom Glow":
			case "Robocraft Cube Shader":
			case "Robocraft/LOD1":
				material.SetColor("_GlowCol", MaterialTeamColourHandlerHalloweenOrange.DefaultColour * 1.1f * base.nightMult);
				material.SetColor("_AltColor", MaterialTeamColourHandlerHalloweenOrange.DefaultColour * 3f);
				break;
			case "Shield_Glow":
			{
				// Nanobots materials get only _GlowColor at twice NanoColour. All others get
				// _FlowColor and _GlowColor.
				bool flag = material.name.Contains("Nanobots");
				if (flag)
				{
					material.SetColor("_GlowColor", MaterialTeamColourHandlerHalloweenOrange.NanoColour * 2f);
				}
				else
				{
					material.SetColor("_FlowColor", new Color(0f, 1f, 0f));
					material.SetColor("_GlowColor", MaterialTeamColourHandlerHalloweenOrange.DefaultColour);
				}
				break;
			}
			case "Tesla Blade":
				// The three-argument Color constructor sets alpha to 1.
				material.SetColor("_Color", new Color(0.82f, 0.33f, 0f));
				break;
			case "Transparent/Specular":
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.GlassColour);
				break;
			case "Self-Illumin/Diffuse":
				if (!material.name.StartsWith("Neon_blue"))
				{
					material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.DefaultColour * 0.9f * base.nightMult);
				}
				break;
			case "Reflective/Bumped Specular":
				// Only an exact match in the shared list, or a name ending in TeamColorable, is
				// recoloured.
				if (TeamColourStatics.ReflectiveBumpedSpecularValidNames.Contains(material.name) || material.name.EndsWith("TeamColorable"))
				{
					material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.DefaultColour * 0.9f);
				}
				break;
			case "Robocraft/Protonium Crystal":
				// Squaring nightMult makes the crystal dim faster than the other scaled colours.
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.ProtoniumColour * 1.067f * base.nightMult * base.nightMult);
				break;
			case "Robocraft/FusionTower":
				material.SetColor("_GlowCol", MaterialTeamColourHandlerHalloweenOrange.BaseColour * 1.125f * base.nightMult);
				break;
			case "Robocraft/RC Fusion Shield":
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.BaseColour * 1.3f * base.nightMult);
				break;
			case "Robocraft Beam Shader":
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.BaseColour * 1.125f * base.nightMult);
				break;
			case "Particles/Additive Clipsafe Beam":
			{
				bool flag2 = material.name.Contains("BEAM");
				// Only materials whose name contains BEAM, case-sensitively, are recoloured.
				if (flag2)
				{
					material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.BaseColour * 1.133f * base.nightMult);
				}
				break;
			}
			default:
				material.SetColor("_Color", MaterialTeamColourHandlerHalloweenOrange.GlassColour);
				material.SetColor("_GlassColor", MaterialTeamColourHandlerHalloweenOrange.GlassColour);
				break;
			}
		}

		public static readonly Color DefaultColour = new Color(0.921f, 0.313f, 0.05f);

		public static readonly Color GlassColour = new Color(0.98f, 0.42f, 0.18f, 0.5f);

		public static readonly Color NanoColour = new Color(0.96f, 0.31f, 0f);

		public static readonly Color ProtoniumColour = new Color(0.98f, 0.35f, 0.07f, 1f);

		/// <summary>
		/// This field must stay below DefaultColour. Static initializers run in order, and a
		/// reorder would leave it as a default Color.
		/// </summary>
		public static readonly Color BaseColour = MaterialTeamColourHandlerHalloweenOrange.DefaultColour;
	}
}
