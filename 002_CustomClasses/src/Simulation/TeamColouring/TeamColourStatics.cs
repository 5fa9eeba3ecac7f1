/*
 * Holds shared team-colour constants. Both Halloween handlers read the name list below.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Simulation.TeamColouring
{
	public static class TeamColourStatics
	{
		/// <summary>
		/// Checked with List.Contains, so a material name must equal an entry exactly, including
		/// the trailing " 1".
		/// </summary>
		internal static readonly List<string> ReflectiveBumpedSpecularValidNames = new List<string>
		{
			"CTF_blue_metal",
			"CTF_Red_metal 1"
		};

		internal static readonly Color ProtoniumAllyColour = new Color(0f, 0.39f, 1f, 1f);

		internal static readonly Color ProtoniumEnemyColour = new Color(0.86f, 0.057f, 0.057f, 1f);

		internal static readonly Color BaseAllyColour = new Color(0f, 0.38f, 0.99f, 1f);

		internal static readonly Color BaseEnemyColour = new Color(1f, 0f, 0f, 1f);
	}
}
