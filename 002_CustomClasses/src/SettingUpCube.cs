/// <summary>
/// Pairs a cube's transform with its instantiated cube while the cube is being set up.
/// </summary>
sealed class SettingUpCube {
	public UnityEngine.Transform transform;
	public InstantiatedCube instance;
	internal SettingUpCube(UnityEngine.Transform t, InstantiatedCube instantiatedCube) 
	{
		transform = t;
		instance = instantiatedCube;
	}
}
