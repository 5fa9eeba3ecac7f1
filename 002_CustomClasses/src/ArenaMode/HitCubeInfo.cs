/*
 * Carries one hit cube's grid location, damage, destroyed flag and owning machine index.
 */
using Framework;
using UnityEngine;

namespace ArenaMode
{
	internal sealed class HitCubeInfo
	{
		public Byte3 gridLoc = new Byte3(0, 0, 0);

		public int damage;

		public bool destroyed;

		public int machineOwner = -1;

		public bool IsValid()
		{
			return gridLoc.x >= 0;
		}
	}
}
