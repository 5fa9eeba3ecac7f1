/*
 * Picks a material for the current quality level from serialized entries and falls back to the
 * base loader when none match.
 */
using UnityEngine;

/// <summary>
/// Aka material varaints. a.k.a. shader variants.
/// </summary>
public class MaterialLoaderQualityBased : MaterialLoader
{
	[SerializeField]
	MatData[] qualityBasedMaterials;

	internal override Material GetMaterial()
	{
		int qualityLevel = QualitySettingsUtility.qualityLevel;

		MatData materialToUse = null;

		// The last matching entry in array order wins. With minima 0, 3, 5 at level 4, the entry
		// with minimum 3 is used.
		for (int i = 0; i < qualityBasedMaterials.Length; i++)
		{
			var data = qualityBasedMaterials[i];

			if (data.minQuality <= qualityLevel)
			{
				materialToUse = data;
			}
		}

		if (materialToUse != null)
		{
			// The default "-" means the material is loaded from this loader's bundleContainerName.
			if (materialToUse.bundleName == "-")
			{
				return AssetBundleContainer.LoadMaterial(materialToUse.materialName, bundleContainerName);
			}
			else
			{
				return AssetBundleContainer.LoadMaterial(materialToUse.materialName, materialToUse.bundleName);
			}
		}
		else
		{
			return base.GetMaterial();
		}
	}

	[System.Serializable]
	class MatData
	{
		public string materialName;
		public int minQuality = 3;
		public string bundleName = "-";
	}
}
