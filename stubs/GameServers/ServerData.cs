// Stand-in for the game servers' static content: the plain answers in ServerData.json, one entry a command.
using System.IO;
using System.Text.Json;

namespace GameServers
{
	public sealed class ServerData
	{
		readonly JsonElement _root;

		public ServerData(string path)
		{
			_root = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
		}

		public JsonElement this[string name]
		{
			get { return _root.GetProperty(name); }
		}
	}
}
