/// <summary>
/// The two sides of a battle; the values index the team colour tables.
/// </summary>
internal enum TeamId
{
	Alpha = 0,
	Beta = 1,
}
