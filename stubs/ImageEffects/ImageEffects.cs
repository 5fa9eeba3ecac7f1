// Stand-in for the standard image effects (GlobalFog, SunShafts, FastBloom, SepiaToneEffect): settings held, no rendering.
using UnityEngine;

public class GlobalFog : MonoBehaviour
{
	public float startDistance = 200f;
	public float globalDensity = 1f;
	public float heightScale = 100f;
	public float height;
	public Color globalFogColor = Color.grey;
	public Shader fogShader;

	Material fogMaterial;

	public bool CheckResources()
	{
		if (fogMaterial == null && fogShader != null)
			fogMaterial = new Material(fogShader);
		return fogMaterial != null;
	}
}

public class SunShafts : MonoBehaviour
{
	public Transform sunTransform;
	public Color sunColor = Color.white;
	public float sunShaftIntensity = 1.15f;
	public float maxRadius = 0.75f;
	public Shader simpleClearShader;
	public Shader sunShaftsShader;
}

public class FastBloom : MonoBehaviour
{
	public float intensity = 0.75f;
	public float blurSize = 1f;
	public int blurIterations = 1;
	public Shader fastBloomShader;
}

public class SepiaToneEffect : MonoBehaviour
{
	public Shader shader;
}
