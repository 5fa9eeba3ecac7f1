/*
 * At Awake, adds a MaterialLoader to the same object and copies this component's targeting
 * settings onto it. It then sets the loader's material name from the chosen preset. Both snowy
 * Neptune presets map to the same material name. None, and any preset without a case, leave the
 * name unset and log a warning that includes the object's name.
 */
using UnityEngine;

/// <summary>
/// Assigns the preset defined in MaterialPreset.cs without disturbing other components
/// </summary>
[AddComponentMenu("RC15/Loaders/Material Loader (Preset Based)")]
internal class MaterialLoaderPresetBased : MonoBehaviour
{
	[SerializeField]
	internal bool applyToSelfOnStart = true; // does not check if there is a MeshRenderer in self; it might break something.
	
	[SerializeField]
	internal CustomClasses.Maps.MaterialPreset			materialPreset;
	
	[SerializeField]
	internal string[]						childrenToApplyToNames;
	
	[SerializeField]
	internal GameObject[]					childrenToApplyToGameObjects;
	
	/// <summary>
	/// Defaults to a single material index, 0.
	/// </summary>
	[SerializeField]
	internal int[]							materialIndexes = new int[1];

	
	void Awake()
	{
		CreateMaterialLoader();
	}
	
	void CreateMaterialLoader()
	{
		// A new loader is added on every Awake, and this component stays attached alongside it.
		MaterialLoader materialLoader			= gameObject.AddComponent<MaterialLoader>();
		materialLoader.applyToSelfOnStart		= applyToSelfOnStart;
		materialLoader.childrenToApplyToNames	= childrenToApplyToNames;
		materialLoader.childrenToApplyToGameObjects = childrenToApplyToGameObjects;
		// The arrays are assigned by reference, so the loader shares them with this component.
		materialLoader.materialIndexes			= materialIndexes;
		
		switch (materialPreset)
		{
			// Each mapped case returns early, so the warning below is reached only by presets
			// without a case.
			case CustomClasses.Maps.MaterialPreset.None				: 						LogWarning(gameObject.name + " MaterialLoaderPresetBased: MaterialPreset is set to MaterialPreset.None"); return;
			case CustomClasses.Maps.MaterialPreset.MarsRock			: materialLoader.materialName = "Rocks_8"; 								return;
			case CustomClasses.Maps.MaterialPreset.MarsRockPillars	: materialLoader.materialName = "Rocks_Pillars"; 						return;
			case CustomClasses.Maps.MaterialPreset.NeptuneRockSnowy	: materialLoader.materialName = "NeptuneRocks"; 						return;
			case CustomClasses.Maps.MaterialPreset.NeptuneRockSnowyAndFrosted	: materialLoader.materialName = "NeptuneRocks"; 				return;
			case CustomClasses.Maps.MaterialPreset.NeptuneRockBare	: materialLoader.materialName = "RockFormationsMat"; 					return;
			case CustomClasses.Maps.MaterialPreset.ProtoniumRock	: materialLoader.materialName = "EnvProtoniumCrystalMat"; 				return;
		}
		
		LogWarning(gameObject.name + " MaterialLoaderPresetBased: unimplemented MaterialPreset." + materialPreset.ToString() + " is used, it will not work." );
	}
	
	void LogWarning(object warning) { Utility.Console.LogWarning(warning); }
}
