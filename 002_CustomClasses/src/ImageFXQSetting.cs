/*
 * Serializable image effect quality settings: four effect flags default to on, and the culling
 * distances default to 100 and 650.
 */
using UnityEngine;

[System.Serializable]
public sealed class ImageFXQSetting
{
	public BloomAndFlaresModes BloomAndFlares;
	public bool AA=true;
	public bool SSAOOn=true;
	public bool DeferredShading=true;
	public bool Sunrays=true;
	public float CullingDistance=100;
	public float TerrainCullingDistance=650;
}
