/// <summary>
/// Carries a robot index and the name to set for it.
/// </summary>
class SetRobotNameDependency
{
	public uint index;
	public string name;
	public SetRobotNameDependency(uint i, string n)
	{
		index = i;
		name = n;
	}
}
