// Stand-in for the Player.IO sign-in entry points: a non-empty name and password sign in on this machine; no mail is sent.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PlayerIOClient
{
	public static class PlayerIO
	{
		// The prefix the sign-in service gives its simple users' ids.
		const string SIMPLE_USER_PREFIX = "simple";

		static void SignIn(string connectUserId, string secret, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (string.IsNullOrEmpty(connectUserId) || string.IsNullOrEmpty(secret))
			{
				if (errorCallback != null)
					errorCallback(new PlayerIOError(ErrorCode.InvalidPassword, "Invalid name or password"));
			}
			else if (successCallback != null)
				successCallback(new Client(connectUserId));
		}

		public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			string username, password;
			authenticationArguments.TryGetValue("username", out username);
			authenticationArguments.TryGetValue("password", out password);
			SignIn(string.IsNullOrEmpty(username) ? null : SIMPLE_USER_PREFIX + username, password, successCallback, errorCallback);
		}

		public static void Connect(string gameId, string connectionId, string userId, string auth, string partnerId, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			SignIn(userId, auth, successCallback, errorCallback);
		}

		public static string CalcAuth(string userId, string sharedSecret)
		{
			using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(sharedSecret)))
				return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(userId)));
		}

		public static class QuickConnect
		{
			public static void SimpleRecoverPassword(string gameId, string usernameOrEmail, Callback successCallback, Callback<PlayerIOError> errorCallback)
			{
				if (errorCallback != null)
					errorCallback(new PlayerIOError(ErrorCode.GeneralError, "No recovery e-mail can be sent: the sign-in service here has no mail"));
			}
		}
	}
}
