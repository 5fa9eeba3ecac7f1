/*
 * Component carrying the name a bundle registers under and a map-addition flag.
 */
using UnityEngine;

#pragma warning disable CS0649

public class BundleInfo : MonoBehaviour {
    public string registerBundleAs;
    public bool isMapAddition;
	public virtual string GetRegistrationName()
	{
		return registerBundleAs;
	}
}
