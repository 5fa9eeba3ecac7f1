// Stand-in for the game servers' database: what each player saves, a file a key in the player's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServers
{
	public sealed class Store
	{
		readonly string _folder;

		public Store(string folder)
		{
			_folder = folder;
		}

		string PathOf(string user, string key)
		{
			return Path.Combine(_folder, user, key);
		}

		// A user is known here once something of theirs was kept.
		public bool HasUser(string user)
		{
			return Directory.Exists(Path.Combine(_folder, user));
		}

		public bool Has(string user, string key)
		{
			return File.Exists(PathOf(user, key));
		}

		public string Get(string user, string key, string missing = null)
		{
			string path = PathOf(user, key);
			return File.Exists(path) ? File.ReadAllText(path) : missing;
		}

		public void Set(string user, string key, string value)
		{
			string path = PathOf(user, key);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, value);
		}

		// A value of one entry a line.
		public List<string> GetLines(string user, string key)
		{
			return Get(user, key, string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		public void SetLines(string user, string key, IEnumerable<string> lines)
		{
			Set(user, key, string.Join("\n", lines));
		}

		public byte[] GetBytes(string user, string key)
		{
			string value = Get(user, key);
			return value == null ? null : Convert.FromBase64String(value);
		}

		public void SetBytes(string user, string key, byte[] value)
		{
			Set(user, key, Convert.ToBase64String(value));
		}

		public void Delete(string user, string key)
		{
			File.Delete(PathOf(user, key));
		}
	}
}
