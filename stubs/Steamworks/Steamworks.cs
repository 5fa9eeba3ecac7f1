// Stand-in for the Steamworks.NET binding: no Steam client runs here, so no callback ever arrives and nothing is paid for.
using System;
using System.Runtime.InteropServices;

namespace Steamworks
{
	[AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
	public class CallbackIdentityAttribute : Attribute
	{
		public int Identity { get; set; }

		public CallbackIdentityAttribute(int callbackNum)
		{
			Identity = callbackNum;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2
	}

	public enum ECheckFileSignature
	{
		k_ECheckFileSignatureInvalidSignature = 0,
		k_ECheckFileSignatureValidSignature = 1
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID)
		{
			m_SteamID = ulSteamID;
		}
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[CallbackIdentity(152)]
	public struct MicroTxnAuthorizationResponse_t
	{
		public const int k_iCallback = 152;
		public uint m_unAppID;
		public ulong m_ulOrderID;
		public byte m_bAuthorized;
	}

	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		DispatchDelegate _func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T> { _func = func };
		}

		public void Unregister()
		{
			_func = null;
		}
	}

	public static class SteamAPI
	{
		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
