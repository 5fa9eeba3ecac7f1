// Stands in for the Unity engine API: terrains (no height map: the ground is flat at the terrain's height).
namespace UnityEngine
{
	public sealed class SplatPrototype
	{
		public Texture2D texture { get; set; }
		public Texture2D normalMap { get; set; }
		public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
		public Vector2 tileOffset { get; set; }
	}

	public sealed class TerrainData : Object
	{
		public SplatPrototype[] splatPrototypes { get; set; } = new SplatPrototype[0];
		public void RefreshPrototypes() { }
	}

	public sealed class Terrain : Behaviour
	{
		public static Terrain activeTerrain => FindObjectOfType<Terrain>();

		public TerrainData terrainData { get; set; }
		public Material materialTemplate { get; set; }

		public float SampleHeight(Vector3 worldPosition) => transform.position.y;
		public void Flush() { }
	}
}
