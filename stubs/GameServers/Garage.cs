// The game servers' record of a player's garage, kept by the web-service stand-in and read by the lobby's.
using System.Collections.Generic;
using System.Text.Json;

namespace GameServers
{
	// A slot's robot is kept as the client sent it, with the flag of the format it was written in.
	sealed class GarageSlot
	{
		public string Name { get; set; }
		public byte[] Robot { get; set; }
		public bool Compressed { get; set; }
	}

	sealed class Garage
	{
		public uint Current { get; set; }
		public List<GarageSlot> Slots { get; set; }
		internal GarageSlot CurrentSlot { get { return Slots[(int)Current]; } }

		// The stored garage; a new player's is one slot holding the data file's stock robot.
		internal static Garage Load(GameServer server, string user)
		{
			string garage = server.Store.Get(user, "garage");
			if (garage != null)
				return JsonSerializer.Deserialize<Garage>(garage);
			JsonElement stock = server.Data["NewPlayerGarage"];
			GarageSlot slot = new GarageSlot { Name = stock.GetProperty("name").GetString(), Robot = stock.GetProperty("robot").GetBytesFromBase64() };
			return new Garage { Current = 0, Slots = new List<GarageSlot> { slot } };
		}
	}
}
