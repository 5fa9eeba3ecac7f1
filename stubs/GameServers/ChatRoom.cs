// Stand-in for the game's chat rooms: a chat line goes to the room's players, a whisper to the named player in any chat room here; no one here has moderator rights (no user flags).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;

namespace GameServers
{
	public sealed class ChatRoom : Room
	{
		// The ignored players, one a line, as the chat's ignore list holds them: the sign-in prefix, then the name.
		const string IGNORES_KEY = "chatIgnores";

		// AckWarn and RefreshPlayer need no answer: no warnings or ranks are kept here.
		protected override void OnMessage(RoomPlayer player, Message message)
		{
			switch (message.Type)
			{
				case "Chat":
					Chat(player, message);
					break;
				case "Ignore":
					Ignore(player.Name, message.GetString(0), message.GetBoolean(1));
					break;
				case "Warn":
				case "Mute":
				case "Suspend":
				case "DevTest":
					player.Send("ChatError", "You don't have the rights to use " + message.Type);
					break;
			}
		}

		// Chat(room type, recipient, text, team) goes out as Chat(room type, recipient, sender, text, team).
		void Chat(RoomPlayer player, Message message)
		{
			string recipient = message.GetString(1);
			Message chat = Message.Create("Chat", message.GetInt(0), recipient, player.Name, message.GetString(2), message.GetInt(3));
			if (recipient.Length == 0)
			{
				foreach (RoomPlayer member in Players.ToArray())
					member.Send(chat);
				return;
			}
			RoomPlayer to = Server.Rooms.OfType<ChatRoom>().SelectMany(room => room.Players).FirstOrDefault(p => p.Name.Equals(recipient, StringComparison.OrdinalIgnoreCase));
			if (to == null)
				player.Send("ChatError", "User is not online");
			else
				to.Send(chat);
		}

		void Ignore(string user, string ignored, bool ignore)
		{
			List<string> ignores = Server.Store.GetLines(user, IGNORES_KEY);
			ignores.Remove(RoomPlayer.SIMPLE_USER_PREFIX + ignored);
			if (ignore)
				ignores.Add(RoomPlayer.SIMPLE_USER_PREFIX + ignored);
			Server.Store.SetLines(user, IGNORES_KEY, ignores);
		}
	}
}
