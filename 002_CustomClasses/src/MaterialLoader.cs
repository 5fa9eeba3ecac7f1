/*
 * Applies one bundle material to renderers, either on its own object at Start or on any object
 * passed to ApplyTo, such as a prefab instance spawned by PrefabLoader. The material first goes
 * through CustomMapStarter's shared shader fix. It then replaces chosen material slots on every
 * renderer below the target, or only on listed children.
 */
using System;
using System.Linq;
using Svelto.IoC;
using UnityEngine;

public class MaterialLoader : MonoBehaviour, IInitialize
{
	public void OnDependenciesInjected()
	{
		// Lets injection run Start early when it arrives before Unity calls Start.
		if (!this._isStartDone)
		{
			this.Start();
		}
	}

	private void Start()
	{
		if (this.applyToSelfOnStart)
		{
			this.ApplyTo(base.gameObject);
		}
		this._isStartDone = true;
	}

	internal virtual Material GetMaterial()
	{
		return AssetBundleContainer.LoadMaterial(this.materialName, this.bundleContainerName);
	}

	internal void ApplyTo(GameObject go)
	{
		try
		{
			Material material = this.GetMaterial();
			if (material != null)
			{
				CustomMapStarter.FixMaterialShader(material, ref CustomMapStarter.FixedMaterials);
			}
			if (material == null)
			{
				if (string.IsNullOrEmpty(this.bundleContainerName))
				{
					Utility.Console.LogError("Failed to find material " + this.materialName + " in bundle " + this.materialName);
				}
				else
				{
					Utility.Console.LogError("Failed to find material " + this.materialName + " in bundle " + this.bundleContainerName);
				}
			}
			else
			{
				// This material also gets its _Cube texture set to a cubemap loaded from the
				// bundles.
				if (material.name == "EnvProtoniumCrystalMat")
				{
					Material material2 = AssetBundleContainer.LoadMaterial("EnvProtoniumCrystalMat", null);
					material2.SetTexture("_Cube", AssetBundleContainer.LoadCubemap("ProtoniumCrystal_Map", null));
				}
				// With no child filters, every renderer under go is changed. Otherwise only
				// renderers whose object is listed, or whose object name matches, are changed.
				if (this.childrenToApplyToNames.Length + this.childrenToApplyToGameObjects.Length == 0)
				{
					foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
					{
						this.ApplyMaterialToRenderer(renderer, material);
					}
				}
				else
				{
					foreach (Renderer renderer2 in go.GetComponentsInChildren<Renderer>())
					{
						if (this.childrenToApplyToGameObjects.Contains(renderer2.gameObject) || this.childrenToApplyToNames.Contains(renderer2.gameObject.name))
						{
							this.ApplyMaterialToRenderer(renderer2, material);
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			Utility.Console.LogError(ex);
		}
	}

	private void ApplyMaterialToRenderer(Renderer renderer, Material mat)
	{
		// sharedMaterials returns a copy of the array, so the edited copy must be assigned back
		// for the change to apply. An index past the array length throws, and ApplyTo's catch logs
		// it.
		Material[] sharedMaterials = renderer.sharedMaterials;
		for (int i = 0; i < this.materialIndexes.Length; i++)
		{
			sharedMaterials[this.materialIndexes[i]] = mat;
			Utility.Console.Log("APPLIED MAT TO: " + renderer.gameObject.name);
		}
		renderer.sharedMaterials = sharedMaterials;
	}

	[SerializeField]
	internal bool applyToSelfOnStart = true;

	[SerializeField]
	internal int[] materialIndexes = new int[1];

	[SerializeField]
	internal string materialName;

	[SerializeField]
	internal string bundleContainerName;

	[SerializeField]
	internal string[] childrenToApplyToNames;

	[SerializeField]
	internal GameObject[] childrenToApplyToGameObjects;

	private bool _isStartDone;
}
