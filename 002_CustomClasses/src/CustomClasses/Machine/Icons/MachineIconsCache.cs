/*
 * Keeps a process-wide static map from slot number to icon texture. The dictionary is created
 * lazily on the first Add, so the read methods treat a missing map as empty. ClearAllExcept
 * rebuilds the map with only the listed slots, and both clearing methods can also destroy the
 * textures they drop.
 */
using DesignByContract;
using UnityEngine;

namespace CustomClasses.Machine.Icons;

using System.Collections.Generic;
using Utility;

internal static class MachineIconsCache
{
	static Dictionary<uint, Texture2D> _cacheDict;

	public static void Add(uint slot, Texture2D icon)
	{
		if (_cacheDict == null)
		{
			InitiateDictionary();
		}
		
		_cacheDict[slot] = icon;
	}

	public static bool Contains(uint slot)
	{
		if (_cacheDict == null) { return false; }

		return _cacheDict.ContainsKey(slot);
	}

	public static bool TryGet(uint slot, out Texture2D icon)
	{
		icon = null;

		if (_cacheDict == null) { return false; }

		return _cacheDict.TryGetValue(slot, out icon);
	}

	/// <summary>
	/// Slots missing from slotIconsToKeep are dropped, and with destroyClearedTextures their
	/// textures are destroyed, so callers must not keep using them.
	/// </summary>
	internal static void ClearAllExcept(ICollection<uint> slotIconsToKeep, bool destroyClearedTextures)
	{
		Check.Require(slotIconsToKeep != null, "slotIconsToKeep was null");

		if (_cacheDict == null)
		{
			return;
		}
		
		var dictToKeep = new Dictionary<uint, Texture2D>();

		foreach (var kvpToClear in _cacheDict)
		{
			uint key = kvpToClear.Key;
			Texture2D val = kvpToClear.Value;
			
			if (!slotIconsToKeep.Contains(key))
			{
				if (destroyClearedTextures)
				{
					Object.Destroy(val);
				}
			}
			else
			{
				dictToKeep.Add(key,val);
			}
		}
		
		// The old map is emptied before the kept entries replace it, so no dropped texture stays
		// referenced from it.
		_cacheDict.Clear();
		_cacheDict = dictToKeep;
	}

	internal static void Clear(bool destroyTextures)
	{
		if (_cacheDict == null)
		{
			return;
		}
		if (destroyTextures)
		{
			foreach (Texture2D tex in _cacheDict.Values)
			{
				Object.Destroy(tex);
			}
		}
		_cacheDict.Clear();
	}

	static void InitiateDictionary()
	{
		_cacheDict = new();
	}
}
