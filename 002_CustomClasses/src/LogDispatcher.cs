/// <summary>
/// Relays Unity's log callbacks to static events that any code can subscribe to. Initiate must run
/// first. It creates a GameObject kept across scene loads, whose InternalLogDispatcherBehaviour
/// registers with Application's normal and threaded log callbacks in Awake. That behaviour forwards
/// each message to LogCallback or LogCallbackThreaded, and messages arriving while an event has no
/// subscribers are dropped. Threaded subscribers can be called off the main thread. When the object
/// is destroyed, OnDestroy clears both Application callbacks and forwarding stops.
/// </summary>
public static class LogDispatcher
{
	public static event LogDelegate LogCallback;
	public static event LogDelegate LogCallbackThreaded;

	internal static void Initiate()
	{
		var go = new UnityEngine.GameObject("InternalLogDispatcherBehaviour");
		go.AddComponent<InternalLogDispatcherBehaviour>();
		UnityEngine.Object.DontDestroyOnLoad(go);
	}

	static void ReceiveLogCallback(string condition, string stackTrace, UnityEngine.LogType type)
	{
		LogCallback?.Invoke(condition, stackTrace, type);
	}

	static void ReceiveLogCallbackThreaded(string condition, string stackTrace, UnityEngine.LogType type)
	{
		LogCallbackThreaded?.Invoke(condition, stackTrace, type);
	}

	public static void RegisterLogCallback(LogDelegate callback)
	{
		LogCallback += callback;
	}

	public static void UnregisterLogCallback(LogDelegate callback)
	{
		LogCallback -= callback;
	}

	public static void RegisterLogCallbackThreaded(LogDelegate callback)
	{
		LogCallbackThreaded += callback;
	}

	public static void UnregisterLogCallbackThreaded(LogDelegate callback)
	{
		LogCallbackThreaded -= callback;
	}

	internal class InternalLogDispatcherBehaviour : UnityEngine.MonoBehaviour
	{
		void Awake()
		{
			UnityEngine.Application.RegisterLogCallback(Internal_ReceiveLogCallback);
			UnityEngine.Application.RegisterLogCallbackThreaded(Internal_ReceiveLogCallbackThreaded);
		}

		static void Internal_ReceiveLogCallback(string condition, string stackTrace, UnityEngine.LogType type)
		{
			ReceiveLogCallback(condition, stackTrace, type);
		}

		static void Internal_ReceiveLogCallbackThreaded(string condition, string stackTrace, UnityEngine.LogType type)
		{
			ReceiveLogCallbackThreaded(condition, stackTrace, type);
		}

		void OnDestroy()
		{
			UnityEngine.Application.RegisterLogCallback(null);
			UnityEngine.Application.RegisterLogCallbackThreaded(null);
		}
	}
}
