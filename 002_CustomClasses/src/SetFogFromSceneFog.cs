/*
 * At start, copies the color from the scene's SceneFog into this object's GlobalFog, but only when
 * both exist.
 */
using UnityEngine;

public sealed class SetFogFromSceneFog : MonoBehaviour {
	void Start() {
		var sceneFog = FindObjectOfType(typeof(SceneFog)) as SceneFog;
		var globalFog = GetComponent<GlobalFog>();

		if (sceneFog != null && globalFog != null) {
			globalFog.globalFogColor = sceneFog.globalFogColor;
		}
	}
}
