using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CustomClasses;
using CustomClasses.Utils;
using Rewired;
using Rewired.Data.Mapping;

/// <summary>
/// Keeps the player's key bindings (the bound element and key of every entry in the keyboard, mouse
/// and joystick maps of the loaded Rewired data) in a file in the persistent data folder. The
/// bindings found when it is built are the defaults Revert goes back to; the saved ones are then
/// loaded.
/// </summary>
internal sealed class InputRemappingSaveDataRewired : IInputRemappingSaveData
{
	const string FILE_NAME = "InputRemapping.txt";
	static readonly string[] MAP_FIELDS = { "keyboardMaps", "mouseMaps", "joystickMaps" };
	static readonly FieldInfo ELEMENT_ID = Field("_elementIdentifierId");
	static readonly FieldInfo KEY_CODE = Field("_keyboardKeyCode");

	readonly string[] _defaults;

	public InputRemappingSaveDataRewired()
	{
		_defaults = Write();
		Load();
	}

	static string FilePath
	{
		get { return Path.Combine(PersistentDataFolder.path, FILE_NAME); }
	}

	public void Save()
	{
		File.WriteAllLines(FilePath, Write());
	}

	public void Load()
	{
		if (File.Exists(FilePath))
			Read(File.ReadAllLines(FilePath));
	}

	public void Delete()
	{
		if (File.Exists(FilePath))
			File.Delete(FilePath);
	}

	public void Revert()
	{
		Read(_defaults);
	}

	/// <summary>
	/// One line per map entry: list, map and entry index, then element id and key code.
	/// </summary>
	static string[] Write()
	{
		List<string> lines = new List<string>();
		List<ControllerMap_Editor>[] lists = MapLists();
		for (int list = 0; list < lists.Length; list++)
			for (int map = 0; map < lists[list].Count; map++)
			{
				List<ActionElementMap> elements = lists[list][map].actionElementMaps;
				for (int entry = 0; entry < elements.Count; entry++)
					lines.Add(string.Join(" ", list, map, entry, (int)ELEMENT_ID.GetValue(elements[entry]), (int)KEY_CODE.GetValue(elements[entry])));
			}
		return lines.ToArray();
	}

	/// <summary>
	/// Lines that no longer match an entry of the loaded maps are skipped.
	/// </summary>
	static void Read(string[] lines)
	{
		List<ControllerMap_Editor>[] lists = MapLists();
		foreach (string line in lines)
		{
			string[] values = line.Split(' ');
			int list, map, entry, elementId, keyCode;
			if (values.Length != 5 || !int.TryParse(values[0], out list) || !int.TryParse(values[1], out map) || !int.TryParse(values[2], out entry)
				|| !int.TryParse(values[3], out elementId) || !int.TryParse(values[4], out keyCode))
				continue;
			if (list >= lists.Length || map >= lists[list].Count || entry >= lists[list][map].actionElementMaps.Count)
				continue;

			ActionElementMap element = lists[list][map].actionElementMaps[entry];
			ELEMENT_ID.SetValue(element, elementId);
			KEY_CODE.SetValue(element, (KeyboardKeyCode)keyCode);
		}
	}

	static List<ControllerMap_Editor>[] MapLists()
	{
		InputManager manager = UnityEngine.Object.FindObjectOfType<InputManager>();
		if (manager == null)
			return new List<ControllerMap_Editor>[0];

		return Array.ConvertAll(MAP_FIELDS, name => manager.userData.GetField<List<ControllerMap_Editor>>(name));
	}

	static FieldInfo Field(string name)
	{
		return typeof(ActionElementMap).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
	}
}
