using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The server environment: "key=value" lines read once from servenv.txt beside the game's data
/// folder (service addresses, the PlayerIO game id, the user mode).
/// </summary>
public static class ServEnv
{
	const string FILE_NAME = "servenv.txt";

	static Dictionary<string, string> _values;

	static string FilePath
	{
		get { return Path.Combine(Path.GetDirectoryName(Application.dataPath) ?? string.Empty, FILE_NAME); }
	}

	public static bool Exists()
	{
		return File.Exists(FilePath);
	}

	public static bool TryGetValue(string key, out string value)
	{
		if (_values == null)
			_values = Read();

		return _values.TryGetValue(key, out value);
	}

	static Dictionary<string, string> Read()
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		if (!Exists())
			return values;

		foreach (string line in File.ReadAllLines(FilePath))
		{
			int separator = line.IndexOf('=');
			if (separator > 0 && !line.StartsWith("#"))
				values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
		}
		return values;
	}
}
