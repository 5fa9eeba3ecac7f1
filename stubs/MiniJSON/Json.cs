// Stand-in for the MiniJSON parser that ClientConfigData.cs names: text to Dictionary/List/string/long/double/bool/null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace RoboCraft.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			int pos = 0;
			object value = ParseValue(json, ref pos);
			SkipWhite(json, ref pos);
			return pos == json.Length ? value : null;
		}

		static void SkipWhite(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		static object ParseValue(string s, ref int pos)
		{
			SkipWhite(s, ref pos);
			if (pos >= s.Length)
				return null;
			char c = s[pos];
			if (c == '{')
				return ParseObject(s, ref pos);
			if (c == '[')
				return ParseArray(s, ref pos);
			if (c == '"')
				return ParseString(s, ref pos);
			if (c == '-' || char.IsDigit(c))
				return ParseNumber(s, ref pos);
			if (Match(s, ref pos, "true"))
				return true;
			if (Match(s, ref pos, "false"))
				return false;
			Match(s, ref pos, "null");
			return null;
		}

		static bool Match(string s, ref int pos, string word)
		{
			if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
				return false;
			pos += word.Length;
			return true;
		}

		static Dictionary<string, object> ParseObject(string s, ref int pos)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			pos++;
			while (true)
			{
				SkipWhite(s, ref pos);
				if (pos >= s.Length)
					return null;
				if (s[pos] == '}')
				{
					pos++;
					return result;
				}
				if (s[pos] == ',')
				{
					pos++;
					continue;
				}
				if (s[pos] != '"')
					return null;
				string key = ParseString(s, ref pos);
				SkipWhite(s, ref pos);
				if (pos >= s.Length || s[pos] != ':')
					return null;
				pos++;
				result[key] = ParseValue(s, ref pos);
			}
		}

		static List<object> ParseArray(string s, ref int pos)
		{
			List<object> result = new List<object>();
			pos++;
			while (true)
			{
				SkipWhite(s, ref pos);
				if (pos >= s.Length)
					return null;
				if (s[pos] == ']')
				{
					pos++;
					return result;
				}
				if (s[pos] == ',')
				{
					pos++;
					continue;
				}
				result.Add(ParseValue(s, ref pos));
			}
		}

		static string ParseString(string s, ref int pos)
		{
			StringBuilder sb = new StringBuilder();
			pos++;
			while (pos < s.Length)
			{
				char c = s[pos++];
				if (c == '"')
					break;
				if (c != '\\' || pos >= s.Length)
				{
					sb.Append(c);
					continue;
				}
				char e = s[pos++];
				switch (e)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
			return sb.ToString();
		}

		static object ParseNumber(string s, ref int pos)
		{
			int start = pos;
			while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
				pos++;
			string number = s.Substring(start, pos - start);
			long l;
			if (long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				return l;
			return double.Parse(number, CultureInfo.InvariantCulture);
		}
	}
}
