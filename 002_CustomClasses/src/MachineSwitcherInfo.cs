/*
 * Static store of a switcher flag and per-machine garage bay numbers, both set by SubmitData.
 */
using System;

internal static class MachineSwitcherInfo
{
	internal static bool Enabled => _Enabled;

	static bool _Enabled;
	static int[] _GarageBayNumbers;

	internal static int GetGarageBayNumber(int machineIdx)
	{
		// Any lookup failure, such as no data yet or a bad index, is logged and returns -1.
		try
		{
			return _GarageBayNumbers[machineIdx];
		}
		catch (Exception ex)
		{
			Utility.Console.LogError(ex);
			return -1;
		}
	}

	internal static void SubmitData(bool enabled, int[] ids)
	{
		_Enabled = enabled;
		_GarageBayNumbers = ids;
	}
}
