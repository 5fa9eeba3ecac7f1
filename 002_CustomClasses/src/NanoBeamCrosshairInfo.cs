using System;
using UnityEngine;

[Serializable]
public sealed class NanoBeamCrosshairInfo
{
	/// <summary>
	/// Shown while the beam has a valid target in range.
	/// </summary>
	public GameObject RangeIndicator;
}
