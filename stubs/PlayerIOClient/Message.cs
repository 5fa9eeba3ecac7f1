// Stand-in for the Player.IO client's Message: a type name and an ordered list of values.
using System;
using System.Collections.Generic;

namespace PlayerIOClient
{
	public class Message
	{
		readonly List<object> _values = new List<object>();

		public string Type { get; private set; }

		public uint Count { get { return (uint)_values.Count; } }

		public object this[uint index] { get { return _values[(int)index]; } }

		public Message(string type, params object[] parameters)
		{
			Type = type;
			Add(parameters);
		}

		public static Message Create(string type, params object[] parameters)
		{
			return new Message(type, parameters);
		}

		public void Add(params object[] parameters)
		{
			if (parameters != null)
				_values.AddRange(parameters);
		}

		public string GetString(uint index) { return (string)_values[(int)index]; }
		public int GetInt(uint index) { return Convert.ToInt32(_values[(int)index]); }
		public uint GetUInt(uint index) { return Convert.ToUInt32(_values[(int)index]); }
		public long GetLong(uint index) { return Convert.ToInt64(_values[(int)index]); }
		public float GetFloat(uint index) { return Convert.ToSingle(_values[(int)index]); }
		public double GetDouble(uint index) { return Convert.ToDouble(_values[(int)index]); }
		public bool GetBoolean(uint index) { return (bool)_values[(int)index]; }
		public byte[] GetByteArray(uint index) { return (byte[])_values[(int)index]; }

		public override string ToString()
		{
			return Type + "(" + string.Join(", ", _values) + ")";
		}
	}
}
