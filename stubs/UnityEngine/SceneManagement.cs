// Stands in for the Unity engine API: scenes (there are no scene files: loading one only clears the objects not kept across loads).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => EngineLoop.LoadLevel(sceneName);
	}
}
