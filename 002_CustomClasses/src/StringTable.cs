/// <summary>
/// The game's own error texts, filled by InitErrors and read by StringCode.
/// </summary>
internal class StringTable : StringTableBase<StringTable>
{
}
