// Stand-in for the game's social server, a Photon application in process: friends, platoon invites and platoons kept per user in the store, each operation answered from it.
// Platoon changes go to the members signed in here, through their Photon peers and their social event rooms (PlayerIO); others see them on their next load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;

namespace GameServers
{
	public sealed class SocialServer : IPhotonServer
	{
		// The client's codes (SocialServiceLayer: SocialOperationCode, SocialParameterCode, SocialReasonCode, SocialEventCode; FriendInviteStatus).
		enum Operation : byte
		{
			InviteFriend = 0,
			RequestFriendList = 4,
			InviteToPlatoon = 10,
			AcceptPlatoonInvite = 11,
			DeclinePlatoonInvite = 12,
			LeavePlatoon = 13,
			KickFromPlatoon = 14,
			GetPlatoonData = 18,
			GetPlatoonInvites = 19,
			DeclineAllPlatoonInvites = 20
		}

		const byte GUID = 0, USER_NAME = 1, FRIEND_LIST = 5, TIER = 6, USER_LIST = 7, USER_NAME_2 = 12, IDEAL_LOBBY = 14, PLATOON_ID = 16, PLATOON_LEADER = 17, STATUS_LIST = 18;
		const short UNEXPECTED_ERROR = 1, USER_DOES_NOT_EXIST = 2;
		const byte PLATOON_TIER_CHANGED = 0;
		const string PLATOON_TIER_CHANGED_NAME = "PlatoonTierChanged";
		const byte INVITE_SENT = 0, INVITE_PENDING = 1, ACCEPTED = 2;

		// Store keys, a line an entry: "friends" the invite status and the name; "platoonInvites" the inviters; "platoon" the platoon's id, then its members, the leader first (the same copy for each member).
		const string FRIENDS = "friends", PLATOON_INVITES = "platoonInvites", PLATOON = "platoon";

		// Nothing sends a platoon's tier or lobby here: every platoon has the plainest ones, tier 1 (the load balancing data's tiers count from 1)
		// and the first lobby, which its members join.
		const uint PLATOON_TIER = 1;
		readonly string _platoonLobby;

		sealed class Refusal : Exception
		{
			public readonly short Reason;

			public Refusal(short reason, string message) : base(message)
			{
				Reason = reason;
			}
		}

		// A peer and the user its operations name.
		sealed class Peer
		{
			public PhotonPeer Client;
			public string User;
		}

		readonly Store _store;
		readonly List<Peer> _peers = new List<Peer>();

		// The social event rooms' players (SocialEventRoom).
		internal readonly List<RoomPlayer> EventRooms = new List<RoomPlayer>();

		public SocialServer(Store store, string platoonLobby)
		{
			_store = store;
			_platoonLobby = platoonLobby;
		}

		public Action<OperationRequest> Connect(string applicationName, PhotonPeer client)
		{
			if (applicationName != "Social")
				return null;
			Peer peer = new Peer { Client = client };
			_peers.Add(peer);
			return request => Serve(peer, request);
		}

		void Serve(Peer peer, OperationRequest request)
		{
			peer.User = (string)request.Parameters[USER_NAME];
			// A user's friend list is kept from their first request on, so that others find them here.
			if (!_store.Has(peer.User, FRIENDS))
				_store.SetLines(peer.User, FRIENDS, new string[0]);
			object other;
			request.Parameters.TryGetValue(USER_NAME_2, out other);
			OperationResponse response = new OperationResponse { OperationCode = request.OperationCode, Parameters = new Dictionary<byte, object>() };
			try
			{
				Answer((Operation)request.OperationCode, peer.User, (string)other, response.Parameters);
			}
			catch (Refusal refusal)
			{
				response.ReturnCode = refusal.Reason;
				response.DebugMessage = refusal.Message;
			}
			response.Parameters[GUID] = request.Parameters[GUID];
			peer.Client.SendOperationResponse(response);
		}

		// Each operation answers what its request reads: the friend list, the platoon or the platoon invites.
		void Answer(Operation operation, string user, string other, Dictionary<byte, object> reply)
		{
			switch (operation)
			{
			case Operation.InviteFriend:
				InviteFriend(user, other);
				goto case Operation.RequestFriendList;
			case Operation.RequestFriendList:
				reply[FRIEND_LIST] = _store.GetLines(user, FRIENDS).Select(FriendBytes).ToArray();
				return;
			case Operation.InviteToPlatoon:
				Known(other);
				_store.SetLines(other, PLATOON_INVITES, _store.GetLines(other, PLATOON_INVITES).Where(inviter => inviter != user).Append(user));
				goto case Operation.GetPlatoonData;
			case Operation.AcceptPlatoonInvite:
				Decline(user, other);
				Leave(user);
				List<string> platoon = _store.GetLines(other, PLATOON);
				SetPlatoon((platoon.Count == 0 ? new List<string> { Guid.NewGuid().ToString("N"), other } : platoon).Append(user).ToList());
				goto case Operation.GetPlatoonData;
			case Operation.LeavePlatoon:
				Leave(user);
				goto case Operation.GetPlatoonData;
			case Operation.KickFromPlatoon:
				Leave(other);
				goto case Operation.GetPlatoonData;
			case Operation.GetPlatoonData:
				Platoon(user, reply);
				return;
			case Operation.DeclinePlatoonInvite:
				Decline(user, other);
				goto case Operation.GetPlatoonInvites;
			case Operation.DeclineAllPlatoonInvites:
				_store.SetLines(user, PLATOON_INVITES, new string[0]);
				goto case Operation.GetPlatoonInvites;
			case Operation.GetPlatoonInvites:
				reply[USER_LIST] = _store.GetLines(user, PLATOON_INVITES).ToArray();
				return;
			default:
				throw new Refusal(UNEXPECTED_ERROR, "The social service here does not serve operation " + operation);
			}
		}

		// A name is known here when its player signed in on this machine: the store has a folder for them.
		void Known(string name)
		{
			if (string.IsNullOrEmpty(name) || Path.GetFileName(name) != name || name.Trim('.').Length == 0 || !_store.HasUser(name))
				throw new Refusal(USER_DOES_NOT_EXIST, "User does not exist");
		}

		// An invite back to the player who sent one makes both friends.
		void InviteFriend(string user, string other)
		{
			Known(other);
			string mine = _store.GetLines(user, FRIENDS).FirstOrDefault(line => line.Substring(2) == other);
			if (mine == null)
			{
				SetFriend(user, other, INVITE_SENT);
				SetFriend(other, user, INVITE_PENDING);
			}
			else if (mine[0] - '0' == INVITE_PENDING)
			{
				SetFriend(user, other, ACCEPTED);
				SetFriend(other, user, ACCEPTED);
			}
		}

		void SetFriend(string user, string friend, byte status)
		{
			_store.SetLines(user, FRIENDS, _store.GetLines(user, FRIENDS).Where(line => line.Substring(2) != friend).Append(status + " " + friend));
		}

		// The client's friend format (Friend.Deserialize): the invite status, whether the friend is online here, the name.
		byte[] FriendBytes(string line)
		{
			string name = line.Substring(2);
			return new[] { (byte)(line[0] - '0'), (byte)(_peers.Any(peer => peer.User == name) ? 1 : 0) }.Concat(Encoding.UTF8.GetBytes(name)).ToArray();
		}

		void Decline(string user, string inviter)
		{
			_store.SetLines(user, PLATOON_INVITES, _store.GetLines(user, PLATOON_INVITES).Where(name => name != inviter));
		}

		// A platoon of one is no platoon.
		void Leave(string user)
		{
			List<string> platoon = _store.GetLines(user, PLATOON);
			if (platoon.Count == 0)
				return;
			platoon.Remove(user);
			_store.SetLines(user, PLATOON, new string[0]);
			if (platoon.Count > 2)
				SetPlatoon(platoon);
			else
				_store.SetLines(platoon[1], PLATOON, new string[0]);
		}

		// Each member keeps the platoon; those signed in here get the platoon event.
		void SetPlatoon(List<string> platoon)
		{
			foreach (string member in platoon.Skip(1))
			{
				_store.SetLines(member, PLATOON, platoon);
				foreach (Peer peer in _peers.Where(peer => peer.User == member))
					peer.Client.SendEvent(new EventData { Code = PLATOON_TIER_CHANGED, Parameters = new Dictionary<byte, object> { { TIER, PLATOON_TIER } } });
				foreach (RoomPlayer player in EventRooms.Where(player => player.Name == member))
					player.Send(PLATOON_TIER_CHANGED_NAME, TIER, PLATOON_TIER);
			}
		}

		void Platoon(string user, Dictionary<byte, object> reply)
		{
			List<string> platoon = _store.GetLines(user, PLATOON);
			if (platoon.Count == 0)
				return;
			string[] members = platoon.Skip(1).ToArray();
			reply[PLATOON_ID] = platoon[0];
			reply[PLATOON_LEADER] = members[0];
			reply[TIER] = PLATOON_TIER;
			reply[IDEAL_LOBBY] = _platoonLobby;
			reply[USER_LIST] = members;
			reply[STATUS_LIST] = new byte[members.Length];
		}
	}

	// The player's social event room (PlayerIOComms joins it): the social server's events to that player, a message of the event's name and its parameters' code and value pairs.
	sealed class SocialEventRoom : Room
	{
		protected override void OnJoin(RoomPlayer player)
		{
			Server.Social.EventRooms.Add(player);
		}

		protected override void OnLeave(RoomPlayer player)
		{
			Server.Social.EventRooms.Remove(player);
		}
	}
}
