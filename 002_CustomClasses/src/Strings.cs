/// <summary>
/// Shared string constants, so call sites use the same spelling.
/// </summary>
public static class Strings
{
	public static readonly string DontColorParticles = "DontColorParticles";
	public static readonly string NoTeamColor = "NoTeamColor";
}
