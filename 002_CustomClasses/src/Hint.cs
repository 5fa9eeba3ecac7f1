/*
 * Holds one hint's settings, serialized for editing, plus runtime state marked NonSerialized.
 * IsOfType reports whether a given HintType is any of the three event fields.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class Hint
{
	public bool IsOfType(HintType hint)
	{
		return hint == DisplayAfterEvent || hint == DisplayUntilEvent || hint == PauseAfterEvent;
	}

	public HintType DisplayAfterEvent;
	public HintType DisplayUntilEvent;
	public HintType PauseAfterEvent;
	public int Priority;
	public float InitialWaitAfterBecomingAvailable = -1;
	public string DisplayText = string.Empty;
	public bool ShowInDropship = true;
	public bool ShowInMultiplayer = true;
	public bool ShowInSingleplayer = true;
	public string SoundEvent = string.Empty;
	public bool HideImmediatleyAfterCompleted = true;
	public float IndividualReshowTime = -1;
	public bool NeverDisable;

	[NonSerialized]
	public float TimeLastDisplayed = -float.MaxValue;
	[NonSerialized]
	public bool IsActive;
	[NonSerialized]
	public float TimeMadeAvailable;
	[NonSerialized]
	public Color PulseColour = new Color(0, 1, 0.25f);
	[NonSerialized]
	public string ShowSoundEvent = string.Empty;
}
