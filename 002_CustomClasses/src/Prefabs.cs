/// <summary>
/// Names of the prefabs built by name through the game object factory.
/// </summary>
internal static class Prefabs
{
	public const string GenericLoadingDialog = "GenericLoadingDialog";
}
