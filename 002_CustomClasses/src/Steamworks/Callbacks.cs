/*
 * Steamworks callback payload structs, laid out sequentially with 8-byte packing to match native
 * memory. Each one carries its callback id twice, in the CallbackIdentity attribute and in the
 * k_iCallback constant, and the two must agree.
 */
using System.Runtime.InteropServices;
namespace Steamworks {
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[CallbackIdentity(210)]
	public struct AssociateWithClanResult_t {
		public const int k_iCallback = 210;
		public EResult m_eResult; ///< <see cref="EResult"/>
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[CallbackIdentity(1013)]
	public struct AppProofOfPurchaseKeyResponse_t {
		public const int k_iCallback = 1013;
		public EResult m_eResult; ///< <see cref="EResult"/>
		public uint m_nAppID;
		/// <summary>
		/// ByValTStr with SizeConst 64 marshals a fixed inline buffer of 64 characters, so the
		/// managed string holds at most 63 characters plus the terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string m_rgchKey;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[CallbackIdentity(335)]
	public struct ClanOfficerListResponse_t {
		public const int k_iCallback = 335;
		public CSteamID m_steamIDClan;
		public int m_cOfficers;
		/// <summary>
		/// A byte rather than a bool keeps the native one-byte size; treat any nonzero value as
		/// success.
		/// </summary>
		public byte m_bSuccess;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[CallbackIdentity(705)]
	public struct CheckFileSignature_t {
		public const int k_iCallback = 705;
		public ECheckFileSignature m_eCheckFileSignature;
	}
}
