using UnityEngine;

/// <summary>
/// The scene object every newly built cube is placed under until it joins a machine.
/// </summary>
public sealed class MachineBoard : MonoBehaviour
{
	static MachineBoard _instance;

	public static MachineBoard Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("MachineBoard").AddComponent<MachineBoard>();
			return _instance;
		}
	}

	public Transform board
	{
		get { return transform; }
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}
}
