/*
 * Immutable carrier of a team id, a position and a rotation; only the constructor sets the values.
 */
using UnityEngine;

internal sealed class RegisterTeamBaseDependency
{
	public int team { get; private set; }

	public Vector3 position { get; private set; }

	public Quaternion rotation { get; private set; }

	public RegisterTeamBaseDependency(int _team, Vector3 _position, Quaternion _rotation)
	{
		this.position = _position;
		this.rotation = _rotation;
		this.team = _team;
	}
}
