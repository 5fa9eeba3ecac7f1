/*
 * Holds the replacement meshes and normal map that ArmorUpdater loads.
 */
using UnityEngine;

#pragma warning disable CS0649

public class ArmorV2 : MonoBehaviour
{
	public Mesh cubeMesh;

	public Mesh prismMesh;

	public Mesh tetraMesh;

	public Mesh innerMesh;

	public Texture2D normalTexture;
}
