using System;
using UnityEngine;

/// <summary>
/// One cube type as set up in the cube list: its item code, prefab, names and sprite, and the
/// data every cube of the type shares.
/// </summary>
[Serializable]
public class CubeTypeData
{
	public string name;
	/// <summary>
	/// The cube's hash as hex text; itemCodeValue holds it parsed, 0 until then.
	/// </summary>
	public string itemCode;
	public uint itemCodeValue;
	public bool active = true;
	public GameObject prefab;
	public string spriteName;
	public string uiAtlasName;
	public PersistentCubeData cubeData = new PersistentCubeData();

	public bool UseCustomUIAtlas()
	{
		return !string.IsNullOrEmpty(uiAtlasName);
	}
}
