// Stand-in for the XWeaponTrail effect: its settings are held, drawing the trail is a no-op.
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		public Material MyMaterial;
		public int MaxFrame = 14;
		public int Granularity = 60;
		public float Fps = 60f;
		public float updateIntervalOffset;
	}
}
