/// <summary>
/// Holds the cube category currently selected, which starts at Chassis.
/// </summary>
internal sealed class CurrentCubeSelectorCategory
{
	public CubeCategory selectedCategory = CubeCategory.Chassis;
}
