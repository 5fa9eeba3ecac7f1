/*
 * Chat settings with their defaults: neutral language, chat on and filter on, plus a string-keyed
 * dictionary of language entries.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

internal class ChatSettingsResult
{
	public const string defaultLanguage = "neutral";

	public const bool defaultEnabled = true;

	public const bool defaultFilterEnabled = true;

	public Dictionary<string, string> languages = new Dictionary<string, string>();

	public string language = "neutral";

	public bool enabled = true;

	public bool filterEnabled = true;
}
