using System;
using System.Collections.Generic;
using Svelto.ServiceLayer;

/// <summary>
/// The player's chat settings (language, chat on/off, profanity filter on/off), loaded through the
/// service layer, with callbacks for whoever follows them.
/// </summary>
internal sealed class ChatSettings
{
	ChatSettingsResult _settings = new ChatSettingsResult();

	event Action<Dictionary<string, string>, string> _onLoaded;
	event Action<string> _onLanguageChanged;
	event Action<bool> _onChatEnabledChanged;
	event Action<bool> _onFilterEnabledChanged;

	public void Load(IServiceRequestFactory serviceRequestFactory)
	{
		ILoadChatSettingsRequest request = serviceRequestFactory.Create<ILoadChatSettingsRequest>();
		request.SetAnswer(new ServiceAnswer<ChatSettingsResult>(OnLoaded));
		request.Execute();
	}

	public void RegisterOnLoaded(Action<Dictionary<string, string>, string> onLoaded)
	{
		_onLoaded += onLoaded;
	}

	public void RegisterOnLanguageChanged(Action<string> onLanguageChanged)
	{
		_onLanguageChanged += onLanguageChanged;
	}

	public void RegisterOnChatEnabledChanged(Action<bool> onChatEnabledChanged)
	{
		_onChatEnabledChanged += onChatEnabledChanged;
	}

	public void RegisterOnFilterEnabledChanged(Action<bool> onFilterEnabledChanged)
	{
		_onFilterEnabledChanged += onFilterEnabledChanged;
	}

	public void UnregisterCallbacks(Action<Dictionary<string, string>, string> onLoaded, Action<string> onLanguageChanged, Action<bool> onChatEnabledChanged, Action<bool> onFilterEnabledChanged)
	{
		_onLoaded -= onLoaded;
		_onLanguageChanged -= onLanguageChanged;
		_onChatEnabledChanged -= onChatEnabledChanged;
		_onFilterEnabledChanged -= onFilterEnabledChanged;
	}

	public string GetLanguage()
	{
		return _settings.language;
	}

	public bool GetEnabled()
	{
		return _settings.enabled;
	}

	/// <summary>
	/// The display text of a language id, or an empty string for an unknown id.
	/// </summary>
	public string GetTextForLanguageId(string languageId)
	{
		string text;
		return _settings.languages.TryGetValue(languageId, out text) ? text : string.Empty;
	}

	void OnLoaded(ChatSettingsResult settings)
	{
		_settings = settings;
		if (_onLoaded != null)
			_onLoaded(settings.languages, settings.language);
	}
}
