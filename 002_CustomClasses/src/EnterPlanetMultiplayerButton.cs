/*
 * Empty marker component for the multiplayer button; it adds no behaviour of its own.
 */
using UnityEngine;

	public sealed class EnterPlanetMultiplayerButton : MonoBehaviour
	{
	}
