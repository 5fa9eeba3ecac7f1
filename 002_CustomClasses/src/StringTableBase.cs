using System;

/// <summary>
/// A table of error texts looked up by enum value: one {title, body} row per code and a list of
/// reason texts, filled once through Init and InitReasons. One instance per table type.
/// </summary>
public abstract class StringTableBase<T> : IStringTable where T : StringTableBase<T>, new()
{
	static T _instance;

	string[,] _texts = new string[0, 2];
	string[] _reasons = new string[0];

	public static T Instance
	{
		get
		{
			if (_instance == null)
				_instance = new T();
			return _instance;
		}
	}

	public void Init(string[,] bodies)
	{
		_texts = bodies;
	}

	public void InitReasons(string[] reasons)
	{
		_reasons = reasons;
	}

	public string GetTitle(Enum ID)
	{
		return GetText(ID, 0);
	}

	public string GetBody(Enum ID)
	{
		return GetText(ID, 1);
	}

	/// <summary>
	/// An empty string for a code without a text.
	/// </summary>
	public string GetReason(Enum ID)
	{
		int index = Convert.ToInt32(ID);
		return index >= 0 && index < _reasons.Length ? _reasons[index] : string.Empty;
	}

	string GetText(Enum ID, int column)
	{
		int index = Convert.ToInt32(ID);
		return index >= 0 && index < _texts.GetLength(0) ? _texts[index, column] : string.Empty;
	}
}
