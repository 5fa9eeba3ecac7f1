namespace Svelto.ECS
{
	/// <summary>
	/// Modifier ids of values the game calculates per player.
	/// </summary>
	public static class CalculatedItem
	{
		public const int FIRE_WEAPON_TIMEOUT = 111001;
	}
}
