/*
 * Replaces a placeholder object with an instance of a bundle prefab once dependencies are
 * injected, and only while the placeholder is active in the hierarchy. The instance takes the
 * placeholder's position, rotation and local scale. It is then configured from the placeholder:
 * custom tags, the placeholder's MaterialLoaders, shadows, team colour and a layer change.
 * Afterwards the placeholder object, or just this component, is destroyed; any failure is logged.
 */
using System;
using CustomClasses.Maps;
using Svelto.IoC;
using UnityEngine;

internal class PrefabLoader : MonoBehaviour, IInitialize
{
	[Inject(true)]
	internal CustomTags _customTagsSystem { private get; set; }

	[Inject(true)]
	internal IMonoBehaviourFactory _monobehaviourFactory { private get; set; }

	public void OnDependenciesInjected()
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		Transform transform = base.transform;
		try
		{
			GameObject gameObject = AssetBundleContainer.LoadGameObject(this.prefabName, this.bundleContainerName);
			if (gameObject == null)
			{
				if (string.IsNullOrEmpty(this.bundleContainerName))
				{
					Utility.Console.LogError("Failed to find prefab " + this.prefabName + " in bundle " + this.prefabName);
				}
				else
				{
					Utility.Console.LogError("Failed to find prefab " + this.prefabName + " in bundle " + this.bundleContainerName);
				}
			}
			else
			{
				GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject, transform.position, transform.rotation) as GameObject;
				Transform transform2 = gameObject2.transform;
				transform2.localScale = transform.localScale;
				// With no parent set, or when the chosen parent is this object and it is about to
				// be destroyed, the instance goes under this object's own parent so it is not
				// destroyed along with it.
				if (this.spawnedObjectParent == null)
				{
					transform2.parent = transform.parent;
				}
				else if (this.destroySelf && this.spawnedObjectParent == transform)
				{
					transform2.parent = transform.parent;
				}
				else
				{
					transform2.parent = this.spawnedObjectParent;
				}
				// This is searched on the placeholder's hierarchy, not on the spawned instance.
				MeshColliderPatcher componentInChildren = transform.GetComponentInChildren<MeshColliderPatcher>();
				if (componentInChildren != null && componentInChildren.executeManually)
				{
					componentInChildren.Execute();
				}
				if (this.customTag != CustomTagEnum.None)
				{
					foreach (Transform transform3 in gameObject2.GetComponentsInChildren<Transform>())
					{
						// Transforms that already carry a CustomTag component keep it and are
						// skipped.
						if (!(transform3.GetComponent<CustomTag>() != null))
						{
							this._customTagsSystem.Register(transform3.gameObject, this.customTag);
						}
					}
				}
				foreach (MaterialLoader materialLoader in base.GetComponentsInChildren<MaterialLoader>())
				{
					// Turned off so the loader does not also apply the material to the placeholder
					// on its own Start.
					materialLoader.applyToSelfOnStart = false;
					materialLoader.ApplyTo(gameObject2);
				}
				if (this.forceShadowsEnabled)
				{
					foreach (Renderer renderer in gameObject2.GetComponentsInChildren<Renderer>())
					{
						renderer.castShadows = true;
					}
				}
				if (this.teamColourSpawnedObject)
				{
					TeamColoredObject teamColoredObject = gameObject2.AddComponent<TeamColoredObject>();
					teamColoredObject.teamId = this.teamColourId;
					this._monobehaviourFactory.Build<TeamColoredObject>(() => teamColoredObject);
				}
				// Enumerating a Transform visits only its direct children, so deeper descendants
				// keep their layer.
				foreach (object obj in transform2)
				{
					Transform transform4 = (Transform)obj;
					if (transform4.gameObject.layer == 13)
					{
						transform4.gameObject.layer = GameLayers.TERRAIN;
					}
				}
				if (this.destroySelf)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					UnityEngine.Object.Destroy(this);
				}
			}
		}
		catch (Exception ex)
		{
			Utility.Console.LogError(ex);
		}
	}

	[SerializeField]
	internal string prefabName;

	[SerializeField]
	internal string bundleContainerName;

	[SerializeField]
	internal CustomTagEnum customTag;

	[SerializeField]
	internal Transform spawnedObjectParent;

	[SerializeField]
	internal bool destroySelf = true;

	[SerializeField]
	internal bool copyScale = true;

	[SerializeField]
	internal bool forceShadowsEnabled;

	[SerializeField]
	internal bool teamColourSpawnedObject;

	[SerializeField]
	internal int teamColourId;
}
