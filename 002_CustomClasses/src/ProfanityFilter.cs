using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CustomClasses;

/// <summary>
/// Masks swear words in chat and robot names with asterisks. The words of each chat language come
/// from a word list in the game's data folder (Profanity/&lt;language&gt;.txt, one word a line).
/// </summary>
internal sealed class ProfanityFilter
{
	readonly List<Regex> _words = new List<Regex>();
	bool _enabled = true;
	bool _isReady;

	/// <summary>
	/// Replaces the words of the previous language; no list for a language leaves nothing to mask.
	/// </summary>
	public void LoadDataBase(string language)
	{
		_words.Clear();
		_isReady = true;

		string path = Path.Combine(AssetsFolder.dataPath, "Profanity", language + ".txt");
		if (!File.Exists(path))
			return;

		foreach (string line in File.ReadAllLines(path))
		{
			string word = line.Trim();
			if (word.Length > 0)
				_words.Add(new Regex(@"\b" + Regex.Escape(word) + @"\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
		}
	}

	/// <summary>
	/// True once a language's word list has been loaded (chat settings loaded).
	/// </summary>
	public bool IsReady()
	{
		return _isReady;
	}

	public void SetEnabled(bool enabled)
	{
		_enabled = enabled;
	}

	public string FilterString(string text)
	{
		if (!_enabled || string.IsNullOrEmpty(text))
			return text;

		for (int i = 0; i < _words.Count; i++)
			text = _words[i].Replace(text, match => new string('*', match.Length));
		return text;
	}
}
