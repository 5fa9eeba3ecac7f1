using CustomClasses;
using Svelto.ServiceLayer;

/// <summary>
/// Reads the chat settings that SaveChatSettingsLocalRequest stores locally, with the
/// ChatSettingsResult defaults for keys not yet saved.
/// </summary>
sealed class LoadChatSettingsRequest : ILoadChatSettingsRequest
{
    static readonly string[] LANGUAGES =
    {
        ChatLanguages.NEUTRAL_LANGUAGE, ChatLanguages.ENGLISH, ChatLanguages.FRENCH, ChatLanguages.ITALIAN,
        ChatLanguages.RUSSIAN, ChatLanguages.JAPANESE, ChatLanguages.POLISH, ChatLanguages.GERMAN
    };

    IServiceAnswer<ChatSettingsResult> _answer;

    public IServiceRequest SetAnswer(IServiceAnswer<ChatSettingsResult> answer)
    {
        _answer = answer;
        return this;
    }

    public void Execute()
    {
        ChatSettingsResult settings = new ChatSettingsResult();
        settings.language = PersistentSettings.GetString(LocalChatDataKeys.GetChatLanguageKey(), ChatSettingsResult.defaultLanguage);
        settings.enabled = PersistentSettings.GetBool(LocalChatDataKeys.GetChatEnabledKey(), ChatSettingsResult.defaultEnabled);
        settings.filterEnabled = PersistentSettings.GetBool(LocalChatDataKeys.GetFilterEnabledKey(), ChatSettingsResult.defaultFilterEnabled);

        // Language ids map to their display text.
        for (int i = 0; i < LANGUAGES.Length; i++)
            settings.languages[LANGUAGES[i]] = char.ToUpperInvariant(LANGUAGES[i][0]) + LANGUAGES[i].Substring(1);

        if (_answer != null && _answer.succeed != null)
            _answer.succeed(settings);
    }
}
