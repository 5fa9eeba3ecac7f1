/// <summary>
/// One player of a platoon and whether they are ready or already queued for battle.
/// </summary>
internal sealed class PlatoonMember
{
	public enum Status
	{
		Ready,
		InQueue,
	}

	public readonly string name;
	public Status status;

	public PlatoonMember(string name, Status status)
	{
		this.name = name;
		this.status = status;
	}
}
