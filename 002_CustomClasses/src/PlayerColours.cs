/*
 * Shared read-only colours for the local player, platoon members, the default state and the dead
 * state; each channel is in the 0–1 range.
 */
using UnityEngine;

public static class PlayerColours
{
	public static readonly Color playerColor = new Color(10f / 255f, 163f / 255f, 0.9411765f, 1f);

	public static readonly Color defaultColor = new Color(1f, 1f, 1f, 1f);

	public static readonly Color deadColor = new Color(157f / 255f, 157f / 255f, 157f / 255f, 1f);

	public static readonly Color platoonColor = new Color(0f, 1f, 0f, 1f);

	public static readonly Color platoonColorLight = new Color(100f / 255f, 230f / 255f, 90f / 255f, 1f);
}
