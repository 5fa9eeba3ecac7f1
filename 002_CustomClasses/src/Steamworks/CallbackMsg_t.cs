using System;
using System.Runtime.InteropServices;
namespace Steamworks
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct CallbackMsg_t {
		public int m_hSteamUser; ///< Specific user to whom this callback applies.
		public int m_iCallback; ///< Callback identifier.  (Corresponds to the k_iCallback enum in the callback structure.)
		public IntPtr m_pubParam; ///< Points to the callback structure
		public int m_cubParam; ///< Size of the data pointed to by m_pubParam
	}
}
