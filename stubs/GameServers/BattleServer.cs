// Stand-in for the game's battle server (Riptide), in process: it answers each event a client sends with the events the client waits for, relays
// what a client sends where the client expects it back, and runs the battle's clock. No physics, damage or hit checks: it moves nothing the client did not send.
// Its clock is the engine's (the in-process server runs when its clients update); a battle starts when its first player connects and ends when the last leaves.
using System;
using System.Collections.Generic;
using System.IO;
using NetworkEvents;
using Riptide;

namespace GameServers
{
	public sealed class BattleServer : Server
	{
		public const ushort MAX_PLAYERS = 10;
		const float COUNTDOWN = 5f;
		// The message id of the client's and server's events: the event type, then its bytes.
		const ushort EVENT = 0;

		// The battle's length in seconds: RC15_BATTLE_SECONDS, else 120.
		readonly float _length = float.Parse(Environment.GetEnvironmentVariable("RC15_BATTLE_SECONDS") ?? "120");
		// Each connection's player id, and the machine each player registered, as sent.
		readonly Dictionary<ushort, int> _players = new Dictionary<ushort, int>();
		readonly Dictionary<ushort, byte[]> _machines = new Dictionary<ushort, byte[]>();
		float _opened;
		bool _started, _ended;

		public BattleServer()
		{
			ClientConnected += OnConnected;
			ClientDisconnected += (sender, e) => Leave(e.Client.Id);
			MessageReceived += OnMessage;
		}

		// Seconds since the battle opened: the network time the clients take.
		float Now { get { return UnityEngine.Time.unscaledTime - _opened; } }

		public override void Update()
		{
			base.Update();
			if (_players.Count == 0)
				return;
			if (!_started && Now >= COUNTDOWN)
			{
				_started = true;
				SendToAll(NetworkEvent.TimeTillGameIsOver, GameTime(_length));
			}
			else if (_started && !_ended && Now >= COUNTDOWN + _length)
			{
				_ended = true;
				foreach (KeyValuePair<ushort, int> player in _players)
					Send(player.Key, NetworkEvent.TriggerGameDraw, new[] { (byte)player.Value });
			}
		}

		// A player id, then the request for his spawn point, the robot switcher open, and the countdown to the start.
		void OnConnected(object sender, ServerConnectedEventArgs e)
		{
			if (_players.Count == 0)
			{
				_opened = UnityEngine.Time.unscaledTime;
				_started = _ended = false;
			}
			int id = 0;
			while (_players.ContainsValue(id))
				id++;
			_players[e.Client.Id] = id;
			Send(e.Client.Id, NetworkEvent.RequestSpawnPointReplace, new[] { (byte)id });
			Send(e.Client.Id, NetworkEvent.SetMachineSwitcherState, new[] { (byte)1 });
			if (!_started)
				Send(e.Client.Id, NetworkEvent.TimeToGameStart, GameTime(COUNTDOWN - Now));
			foreach (byte[] machine in _machines.Values)
				Send(e.Client.Id, NetworkEvent.RegisterMachine, machine);
		}

		void OnMessage(object sender, MessageReceivedEventArgs e)
		{
			if (e.MessageId != EVENT || !_players.ContainsKey(e.FromConnection.Id))
				return;
			ushort client = e.FromConnection.Id;
			NetworkEvent type = (NetworkEvent)e.Message.GetUShort();
			byte[] data = e.Message.GetBytes();
			switch (type)
			{
				case NetworkEvent.RequestSpawnPoint:
					Send(client, NetworkEvent.SpawnPlayerMachine, SpawnPoint(_players[client]));
					break;
				case NetworkEvent.RequestTeamBaseModel:
					Send(client, NetworkEvent.SpawnTeamBase, TeamBases());
					break;
				case NetworkEvent.RequestFusionTowerModel:
					Send(client, NetworkEvent.SpawnFusionTower, FusionTowers());
					break;
				case NetworkEvent.RegisterNewMachine:
					_machines[client] = data;
					foreach (ushort other in _players.Keys)
						if (other != client)
							Send(other, NetworkEvent.RegisterMachine, data);
					break;
				// A destroyed robot respawns at once at its spawn point.
				case NetworkEvent.MachineDestroyed:
					Send(client, NetworkEvent.RespawnPlayerAtPosition, SpawnPoint(_players[client]));
					break;
				// A player's switch to one of his robots (SwitchMachineDependency: the robot, the player, no spawn protection).
				case NetworkEvent.SwitchMachine:
					Send(client, NetworkEvent.SwitchMachine, Write(writer => { writer.Write(data[0]); writer.Write((ushort)_players[client]); writer.Write(false); }));
					break;
				case NetworkEvent.GetClientPings:
					Send(client, NetworkEvent.OnPingRequestAck, data);
					break;
				case NetworkEvent.ClientUnregistered:
					Leave(client);
					break;
			}
		}

		void Leave(ushort client)
		{
			_players.Remove(client);
			_machines.Remove(client);
		}

		void Send(ushort client, NetworkEvent type, byte[] data)
		{
			Send(Message.Create(MessageSendMode.Reliable, EVENT).AddUShort((ushort)type).AddBytes(data), client);
		}

		void SendToAll(NetworkEvent type, byte[] data)
		{
			foreach (ushort client in _players.Keys)
				Send(client, type, data);
		}

		static byte[] Write(Action<BinaryWriter> write)
		{
			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				write(writer);
				writer.Flush();
				return stream.ToArray();
			}
		}

		// GameTimeDependency: the clock value and the network time it was taken at.
		byte[] GameTime(float time)
		{
			return Write(writer => { writer.Write(time); writer.Write((double)Now); });
		}

		// SpawnPointDependency: the owner, a place on a line from the origin a player, no turn, no spawn protection, standing still.
		static byte[] SpawnPoint(int owner)
		{
			return Write(writer =>
			{
				writer.Write((byte)owner);
				foreach (float value in new float[] { owner * 10f, 0f, 0f, 0f, 0f, 0f, 1f })
					writer.Write(value);
				writer.Write(0d);
				for (int i = 0; i < 6; i++)
					writer.Write(0f);
			});
		}

		// GetTeamBaseDependency: both bases at the origin, unturned (compressed zeros), protonium health 1, scalar 1, no fusion shield, no damage.
		static byte[] TeamBases()
		{
			return Write(writer =>
			{
				writer.Write(new byte[2 * 12]);
				writer.Write(1);
				writer.Write(1f);
				writer.Write(false);
				writer.Write(0f);
				writer.Write(new byte[2 * 2]);
			});
		}

		// GetFusionTowerDependency: four towers at the origin, unturned, of no team (255), a damage list of none each.
		static byte[] FusionTowers()
		{
			return Write(writer =>
			{
				writer.Write(new byte[4 * 12]);
				writer.Write(new byte[] { 255, 255, 255, 255 });
				writer.Write(true);
				writer.Write(new byte[4 * 2]);
			});
		}
	}
}
