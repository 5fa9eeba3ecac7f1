/*
 * Holds serializable settings and runtime state for a plasma charge crosshair. The public fields
 * are serialized data. The internal sprite arrays, charging flag, charged-colour timer and
 * animation flag hold state while it is in use. The three colour fields are marked obsolete in
 * favour of a separate colours class.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class PlasmaCrosshairInfo
{
	public GameObject CrosshairParent;

	public GameObject ColourableSpritesParent;

	public GameObject MoveableSpritesParent;

	public Transform ChargeScale;

	public float ChargedColourDuration;

	[Obsolete("Use the colour in CrosshairColours class instead")]
	public Color ChargingColour = Color.blue;

	[Obsolete("Use the colour in CrosshairColours class instead")]
	public Color ChargedColour = Color.white;

	[Obsolete("Use the colour in CrosshairColours class instead")]
	internal Color originalColour = Color.white;

	internal UISprite[] chargeSprites;

	internal UISprite[] moveSprites;

	internal bool isCharging;

	internal float chargedColourTime;

	internal bool hasPlayedChargedAnim;
}
