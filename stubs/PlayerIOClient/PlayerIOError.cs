// Stand-in for the Player.IO client's error type, handed to every error callback.
using System;

namespace PlayerIOClient
{
	public delegate void Callback();
	public delegate void Callback<T>(T value);

	public enum ErrorCode
	{
		GeneralError,
		InvalidPassword,
		UnknownRoom,
		NotEnoughCoins
	}

	public class PlayerIOError : Exception
	{
		public ErrorCode ErrorCode { get; private set; }

		public PlayerIOError(ErrorCode errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public override string ToString()
		{
			return ErrorCode + ": " + Message;
		}
	}
}
