// Stands in for the Unity engine API: renderers, materials, meshes, cameras and lights (data only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightType { Directional = 1, Point }
	public enum LightShadows { None, Hard, Soft }
	public enum RenderingPath { UsePlayerSettings = -1, DeferredLighting = 2 }
	public enum FogMode { Linear = 1, ExponentialSquared = 3 }

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> p in source.properties)
				properties[p.Key] = p.Value;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public bool HasProperty(string propertyName) => true;
		public void SetColor(string propertyName, Color color) => properties[propertyName] = color;
		public Color GetColor(string propertyName) => Get(propertyName, Color.white);
		public void SetFloat(string propertyName, float value) => properties[propertyName] = value;
		public float GetFloat(string propertyName) => Get(propertyName, 0f);
		public void SetVector(string propertyName, Vector4 vector) => properties[propertyName] = vector;
		public void SetTexture(string propertyName, Texture texture) => properties[propertyName] = texture;
		public Texture GetTexture(string propertyName) => Get<Texture>(propertyName, null);
		public void SetTextureScale(string propertyName, Vector2 scale) => properties[propertyName + "_ST.scale"] = scale;
		public Vector2 GetTextureScale(string propertyName) => Get(propertyName + "_ST.scale", Vector2.one);
		public void SetTextureOffset(string propertyName, Vector2 offset) => properties[propertyName + "_ST.offset"] = offset;
		public Vector2 GetTextureOffset(string propertyName) => Get(propertyName + "_ST.offset", Vector2.zero);

		T Get<T>(string propertyName, T fallback) => properties.TryGetValue(propertyName, out object value) && value is T t ? t : fallback;
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; m_Instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
		}

		public Material material
		{
			get { return materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		// Reading the materials gives this renderer its own copies, as in the engine.
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					m_Materials = Array.ConvertAll(m_Materials, m => m == null ? null : new Material(m));
					m_Instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; m_Instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	public class LineRenderer : Renderer
	{
		// A new line renderer holds two points, as the engine's does.
		readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.forward };

		public bool useWorldSpace { get; set; } = true;

		public void SetVertexCount(int count)
		{
			while (positions.Count < count)
				positions.Add(Vector3.zero);
			positions.RemoveRange(count, positions.Count - count);
		}

		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public void SetColors(Color start, Color end) { }
	}

	public class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
	}

	public class Camera : Behaviour
	{
		public static Camera main => Array.Find(allCameras, c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => Array.ConvertAll(FindObjectsOfType(typeof(Camera)), c => (Camera)c);

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public float[] layerCullDistances { get; set; } = new float[32];
		public RenderTexture targetTexture { get; set; }
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public bool isOrthoGraphic { get; set; }
		public float aspect => (float)Screen.width / Screen.height;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(v.z) < 1E-06f)
				return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(0.5f + v.x / (v.z * tanHalf * aspect) * 0.5f, 0.5f + v.y / (v.z * tanHalf) * 0.5f, v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = new Vector3((position.x / Screen.width * 2f - 1f) * tanHalf * aspect, (position.y / Screen.height * 2f - 1f) * tanHalf, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public float shadowBias { get; set; } = 0.05f;
		public float shadowSoftness { get; set; } = 4f;
	}

	public class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}

	public class Projector : Behaviour
	{
		public int ignoreLayers { get; set; }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = Color.gray;
	}

	public static class QualitySettings
	{
		public static float shadowDistance { get; set; } = 40f;
		public static float lodBias { get; set; } = 1f;

		public static int GetQualityLevel() => 3;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
