/// <summary>
/// Language identifier strings for chat; "neutral" is the default that ChatSettingsResult starts
/// with and ChatWidget compares against.
/// </summary>
internal sealed class ChatLanguages
{
	public const string NEUTRAL_LANGUAGE = "neutral";

	public const string ENGLISH = "english";

	public const string FRENCH = "french";

	public const string ITALIAN = "italian";

	public const string RUSSIAN = "russian";

	public const string JAPANESE = "japanese";

	public const string POLISH = "polish";

	public const string GERMAN = "german";
}
