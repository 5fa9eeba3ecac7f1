/*
 * Recolours a tower's mesh materials by team. For each material whose shader name matches an entry
 * in shaders, every listed property the material has is set to the friendly or the enemy colour.
 * Start may first replace those colours, and may apply a neutral colour straight away.
 */
using System;
using UnityEngine;

public sealed class CubeFusionTower : MonoBehaviour
{
	public CubeFusionTower.ShaderToColour[] shaders;

	private void Start()
	{
		if (LobbyClientUnity.isHalloweenBattle)
		{
			foreach (CubeFusionTower.ShaderToColour shaderToColour in this.shaders)
			{
				foreach (CubeFusionTower.PropertyToColour propertyToColour in shaderToColour.properties)
				{
					// In a Halloween battle the configured colours are overwritten before any
					// recolouring, so later SwitchColours calls use the first two light colours.
					propertyToColour.friendlyColour = TeamColourUtility.lightColours[0];
					propertyToColour.enemyColour = TeamColourUtility.lightColours[1];
				}
			}
		}
		if (MaterialFixer.useMagentaNeutralProtonium)
		{
			this.SwitchColours(false, 255);
		}
	}

	public void SwitchColours(bool isMyTeam, int teamId)
	{
		MeshRenderer componentInChildren = base.GetComponentInChildren<MeshRenderer>();
		// Renderer.materials returns this renderer's own material instances, so other renderers
		// that share the materials keep their colours.
		Material[] materials = componentInChildren.materials;
		foreach (Material material in materials)
		{
			for (int j = 0; j < this.shaders.Length; j++)
			{
				CubeFusionTower.ShaderToColour shaderToColour = this.shaders[j];
				if (material.shader.name == shaderToColour.shaderName)
				{
					for (int k = 0; k < shaderToColour.properties.Length; k++)
					{
						CubeFusionTower.PropertyToColour propertyToColour = shaderToColour.properties[k];
						if (material.HasProperty(propertyToColour.propertyName))
						{
							Color color = (!isMyTeam) ? propertyToColour.enemyColour : propertyToColour.friendlyColour;
							// Team 250, and team 255 when the magenta flag is set, override the
							// team colour regardless of isMyTeam.
							if (teamId == 250)
							{
								color = new Color(0.9f, 0.5f, 0f);
							}
							if (MaterialFixer.useMagentaNeutralProtonium && teamId == 255)
							{
								color = new Color(0.92f, 0.109f, 1f, 1f) * 0.867f;
							}
							material.SetColor(propertyToColour.propertyName, color);
						}
					}
				}
			}
		}
	}

	[Serializable]
	public class ShaderToColour
	{
		public string shaderName;

		public CubeFusionTower.PropertyToColour[] properties;
	}

	[Serializable]
	public class PropertyToColour
	{
		public string propertyName;

		public Color friendlyColour;

		public Color enemyColour;
	}
}
