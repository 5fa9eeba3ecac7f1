// Stand-in for the Player.IO sign-in entry points; with no sign-in service every attempt fails.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PlayerIOClient
{
	public static class PlayerIO
	{
		static PlayerIOError NoService()
		{
			return new PlayerIOError(ErrorCode.GeneralError, "No sign-in service is available");
		}

		public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(NoService());
		}

		public static void Connect(string gameId, string connectionId, string userId, string auth, string partnerId, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (errorCallback != null)
				errorCallback(NoService());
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
					errorCallback(NoService());
			}
		}
	}
}
