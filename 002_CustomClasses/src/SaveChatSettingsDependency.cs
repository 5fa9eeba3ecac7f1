/// <summary>
/// Plain holder for chat language, chat on/off and filter on/off.
/// </summary>
internal class SaveChatSettingsDependency
{
    public string language;
    public bool enabled;
    public bool filterEnabled;
}
