/// <summary>
/// Holds one static, writable cooldown value, 0.08 by default.
/// </summary>
internal static class DamageLabelCooldown {
	internal static float Cooldown = 0.08f;
}
