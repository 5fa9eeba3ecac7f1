// Stand-in for the game servers' database: what each player saves, a file a key in the player's folder.
using System;
using System.IO;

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
