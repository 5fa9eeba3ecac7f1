/*
 * Keeps one centre-of-mass vector per player index in a dictionary. Setting a player again
 * overwrites the old value, and getting a player that was never set throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

sealed class CentreOfMassContainer
{
	public void SetCentreOfMass(int player, Vector3 centreOfMass)
	{
		_centresOfMass[player] = centreOfMass;
	}

	public Vector3 GetCentreOfMass(int player)
	{
		return _centresOfMass[player];
	}

	readonly Dictionary<int, Vector3> _centresOfMass = new Dictionary<int, Vector3>();
}
