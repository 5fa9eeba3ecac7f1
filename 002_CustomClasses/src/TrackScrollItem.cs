using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scrolling part of a tank track: the wheels whose RPM drive it and the material whose
/// texture offset is moved.
/// </summary>
[Serializable]
public sealed class TrackScrollItem
{
	public GameObject scrollingObject;
	public WheelCollider[] wheels = new WheelCollider[0];
	public float scrollScale = 1.0f;
	public bool isInverted;
	public int numberFramesToAvg = 5;

	[NonSerialized]
	public Material scrollingMaterial;

	[NonSerialized]
	public float scrollAmount;

	[NonSerialized]
	public Queue<float> pastRPM = new Queue<float>();

	/// <summary>
	/// Takes the material of the first renderer under scrollingObject (the track itself when none is
	/// set), so a recoloured track keeps scrolling its new material from the current offset.
	/// </summary>
	public void InitScrolling(Transform track)
	{
		if (scrollingObject == null)
			scrollingObject = track.gameObject;

		Renderer renderer = scrollingObject.GetComponentInChildren<Renderer>(true);
		if (renderer == null)
			return;

		scrollingMaterial = renderer.material;
		scrollingMaterial.mainTextureOffset = new Vector2(0, scrollAmount);
	}
}
