/*
 * Pairs a hotbar layout's optional cube ids with its selected slot, which the constructor clamps
 * between zero and the array length.
 */
namespace CustomClasses.Hotbar.ServiceLayer;

using UnityEngine;

internal class HotbarSaveData
{
	internal CubeTypeID?[] cubeIds;
	internal int selectedSlot;

	public HotbarSaveData(CubeTypeID?[] cubeIds, int selectedSlot)
	{
		this.cubeIds = cubeIds;
		this.selectedSlot = Mathf.Clamp(selectedSlot, 0, cubeIds.Length);
	}
}
