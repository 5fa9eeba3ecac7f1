/// <summary>
/// Ids of the player modifiers listed by name.
/// </summary>
internal static class ModifierDatabase
{
	internal static class Modifiers
	{
		public const int INNACURACY_MOD = 150000;
		public const int INNACURACY_DECAY_MOD = 150001;
	}
}
