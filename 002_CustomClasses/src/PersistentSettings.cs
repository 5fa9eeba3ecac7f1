using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using CustomClasses;

/// <summary>
/// Small settings kept between sessions in the persistent data folder: the saved login, named
/// values and one-time tags (e.g. hints already seen).
/// </summary>
public class PersistentSettings
{
	const string FILE_NAME = "PersistentSettings.xml";

	public class LoginSettings
	{
		public string NameKey;
		public string PassKey;
		public int RememberMe;
	}

	public class Entry
	{
		[XmlAttribute]
		public string Key;
		[XmlAttribute]
		public string Value;
	}

	public static PersistentSettings Current { get; private set; }

	public LoginSettings Login = new LoginSettings();
	public List<Entry> Values = new List<Entry>();
	public List<string> Tags = new List<string>();

	static string FilePath
	{
		get { return Path.Combine(PersistentDataFolder.path, FILE_NAME); }
	}

	public static void Load()
	{
		if (!File.Exists(FilePath))
		{
			Current = new PersistentSettings();
			return;
		}

		using (FileStream stream = File.OpenRead(FilePath))
			Current = (PersistentSettings)new XmlSerializer(typeof(PersistentSettings)).Deserialize(stream);
	}

	public static void Save()
	{
		if (Current == null)
			return;

		using (FileStream stream = File.Create(FilePath))
			new XmlSerializer(typeof(PersistentSettings)).Serialize(stream, Current);
	}

	public static string GetString(string key, string defaultValue)
	{
		Entry entry = Find(key);
		return entry != null ? entry.Value : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Entry entry = Find(key);
		if (entry == null)
		{
			entry = new Entry { Key = key };
			Loaded().Values.Add(entry);
		}
		entry.Value = value;
	}

	public static bool TryGetBool(string key, out bool value)
	{
		Entry entry = Find(key);
		value = false;
		return entry != null && bool.TryParse(entry.Value, out value);
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		bool value;
		return TryGetBool(key, out value) ? value : defaultValue;
	}

	public static void SetBool(string key, bool value)
	{
		SetString(key, value.ToString());
	}

	public static bool HasTag(string tag)
	{
		return Loaded().Tags.Contains(tag);
	}

	public static void AddTag(string tag)
	{
		if (!HasTag(tag))
			Current.Tags.Add(tag);
	}

	static PersistentSettings Loaded()
	{
		if (Current == null)
			Load();
		return Current;
	}

	static Entry Find(string key)
	{
		List<Entry> values = Loaded().Values;
		for (int i = 0; i < values.Count; i++)
		{
			if (values[i].Key == key)
				return values[i];
		}
		return null;
	}
}
