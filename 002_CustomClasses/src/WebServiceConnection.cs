/*
 * Wraps a PlayerIO connection: Send tags each outgoing message with the guid of a new
 * WebServiceQuery holding the timeout callback. Broadcast hands an incoming message to the
 * listener registered for its type, once.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using PlayerIOClient;

internal class WebServerException : Exception {
	public WebServerException(string message) : base(message) { }
}

internal class WebServiceConnection {
	PlayerIOClient.Connection _connection;
	
	Dictionary<string, Action<object, PlayerIOClient.Message>> _oneShotCallbacks = new Dictionary<string, Action<object, PlayerIOClient.Message>>();
	
	internal PlayerIOClient.Connection InternalConnection {
		get { return _connection; }
	} 
	
	public PlayerIOClient.Client client { get; private set; }
	
	public WebServiceConnection(PlayerIOClient.Connection connection, PlayerIOClient.Client client) {
		_connection = connection;
		this.client = client;
	}
	
	public void AddMessageListener(string[] messages, Action<object, PlayerIOClient.Message> listener) {
		foreach (string message in messages) {
			_oneShotCallbacks.Add(message, listener);
		}

		// Dictionary.Add throws on an existing key, so a second AddMessageListener call fails
		// while these error keys are still registered.
		_oneShotCallbacks.Add("ServiceError", listener);
		_oneShotCallbacks.Add("ServiceErrorQuitApplication", listener);
	}
	
	public void Send(PlayerIOClient.Message mex, Action<Exception> onTimeout) {
		if (!_connection.Connected)
			throw new RoomNotConnectedException();

		var query = new WebServiceQuery(this, _connection, onTimeout);
		// The query guid is appended as the message's last argument.
		mex.Add(query.guid);
		_connection.Send(mex);
	}

	internal void Broadcast(object player, PlayerIOClient.Message mex) {
		// Only the delivered type is removed; the listener's other keys, including the error ones,
		// stay registered.
		if (_oneShotCallbacks.ContainsKey(mex.Type)) {
			_oneShotCallbacks[mex.Type](player, mex);			

			_oneShotCallbacks.Remove(mex.Type);
		}
	}
}
