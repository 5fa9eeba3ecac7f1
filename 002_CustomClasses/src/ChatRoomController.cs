/*
 * Manages one chat room connection through PlayerIOChat. Connect asks to join. OnConnected
 * attaches message and disconnect handlers, reports to the owning ChatController and flushes
 * messages queued while offline. Send delivers at once when connected and queues otherwise. A
 * failed join, or a drop after a disconnect report, leads to Reconnect, which outside maintenance
 * mode schedules another Connect two seconds later. Disconnect always informs the owner, but only
 * disposable rooms also detach handlers and leave the room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerIOClient;

internal sealed class ChatRoomController
{
	internal ChatRoomController(ChatController owner, ChatRoomType chatRoomType, string language, string roomName, bool disposable)
	{
		this._owner = owner;
		this._chatRoomType = chatRoomType;
		this._roomName = roomName;
		this._language = language;
		this._disposable = disposable;
	}

	internal void Connect()
	{
		PlayerIOChat.Instance.JoinChatRoom(this._roomName, this._chatRoomType, this._language, new Action<ChatConnection>(this.OnConnected), new Action<Exception>(this.OnError));
	}

	internal void Disconnect(bool logIt)
	{
		this._owner.OnDisconnect(this._chatRoomType, this._roomName, logIt);
		if (this._disposable)
		{
			if (this._connection != null)
			{
				// These new delegates compare equal to the ones added in OnConnected because they
				// wrap the same instance methods on the same object.
				this._connection.RemoveHandlers(new MessageReceivedEventHandler(this.OnMessage), new DisconnectEventHandler(this.OnDisconnected));
			}
			else
			{
				Utility.Console.LogWarning("ChatRoomController.Disconnect() - _connection is null");
			}
			PlayerIOChat.Instance.LeaveRoom(this._roomName);
		}
	}

	private void OnConnected(ChatConnection connection)
	{
		this._connection = connection;
		this._connection.AddOnMessage(new MessageReceivedEventHandler(this.OnMessage));
		this._connection.AddOnDisconnect(new DisconnectEventHandler(this.OnDisconnected));
		this._owner.OnConnect(this._chatRoomType, this._roomName);
		// Flushing runs after handlers are attached and the owner is notified, and sends queued
		// messages in the order Send received them.
		this.SendQueuedMessages();
	}

	internal string GetRoomName()
	{
		return this._roomName;
	}

	private void OnDisconnected(object sender, string reason)
	{
		Utility.Console.LogError("ChatRoomController [" + this._roomName + "] disconnected");
		// A dropped room is reported with logging enabled and, if disposable, detached and left
		// before the rejoin is scheduled.
		this.Disconnect(true);
		this.Reconnect();
	}

	private void OnError(Exception e)
	{
		string str = "ChatRoomController [";
		string roomName = this._roomName;
		string str2 = "] connect failed: ";
		Exception e2 = e;
		Utility.Console.LogError(str + roomName + str2 + ((e2 != null) ? e2.ToString() : null));
		this.Reconnect();
	}

	private void OnMessage(object sender, Message message)
	{
		this._owner.OnMessage(message);
	}

	internal void Send(Message message)
	{
		if (this._connection != null && this._connection.isConnected)
		{
			this._connection.Send(message);
			return;
		}
		// Messages sent before the first connect, or while the connection reports not connected,
		// wait here until the next OnConnected; the queue has no size cap.
		this._queuedMessages.Add(message);
	}

	private void SendQueuedMessages()
	{
		for (int i = 0; i < this._queuedMessages.Count; i++)
		{
			this._connection.Send(this._queuedMessages[i]);
		}
		this._queuedMessages.Clear();
	}

	private void Reconnect()
	{
		if (!MaintenanceMode.Instance.isMaintenance)
		{
			// The retry goes through MainThreadCaller, and from there TaskRunner runs the delayed
			// coroutine. In maintenance mode no retry is scheduled and the room stays
			// disconnected.
			MainThreadCaller.Instance.PushAction(delegate()
			{
				Utility.Console.LogError("Reconnecting [" + this._roomName + "] ...");
				TaskRunner.Instance.Run(this.ConnectAfterDelay(2f));
			});
		}
	}

	private IEnumerator ConnectAfterDelay(float delay)
	{
		// Reconnect passes 2, so the next join attempt starts two seconds after the failure or
		// drop.
		yield return WaitCache.GetWait(delay);
		this.Connect();
		yield break;
	}

	private const float _connectionRetryDelay = 1f;

	private ChatController _owner;

	private ChatRoomType _chatRoomType;

	private string _language;

	private string _roomName;

	private ChatConnection _connection;

	private bool _disposable;

	private List<Message> _queuedMessages = new List<Message>();
}
