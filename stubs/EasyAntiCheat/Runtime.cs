// Stand-in for the anti-cheat client runtime: no anti-cheat service is reachable, so every launch is refused.
using System;

namespace EasyAntiCheat.Client
{
	public enum LoadExitCode
	{
		Valid,
		ConnectionFailed
	}

	public enum ConnectionStatus
	{
		Disconnected,
		Connected,
		Error,
		LongTerm
	}

	public enum StateChangeType
	{
		ConnectionStatus,
		UserMessage
	}

	public class LoadCompletedEventArgs : EventArgs
	{
		public LoadExitCode Status { get; private set; }
		public string Message { get; private set; }

		public LoadCompletedEventArgs(LoadExitCode status, string message)
		{
			Status = status;
			Message = message;
		}
	}

	public class LoadProgressEventArgs : EventArgs
	{
	}

	public class StateChangedEventArgs : EventArgs
	{
		public StateChangeType Type { get; private set; }
		public string Message { get; private set; }
	}

	public class Connection
	{
		public bool Connected { get { return false; } }
		public ConnectionStatus Status { get { return ConnectionStatus.Disconnected; } }
		public string StatusMessage { get { return "No anti-cheat service is available"; } }
	}

	public static class Runtime
	{
		public static byte[] UserToken { get; set; }
		public static Connection Connection { get; } = new Connection();

		public static void Initialize(int gameId, EventHandler<LoadCompletedEventArgs> onLaunchCompleted, EventHandler<LoadProgressEventArgs> onLaunchProgress, EventHandler<StateChangedEventArgs> onStateChanged)
		{
			onLaunchCompleted(null, new LoadCompletedEventArgs(LoadExitCode.ConnectionFailed, "No anti-cheat service is available"));
		}

		public static void Release()
		{
		}
	}
}
