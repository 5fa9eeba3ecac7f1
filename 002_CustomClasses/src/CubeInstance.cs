using UnityEngine;

/// <summary>
/// Sits on every cube prefab: the simulation and editor versions of the cube and its mass.
/// </summary>
public class CubeInstance : MonoBehaviour
{
	public GameObject simulationCube;
	public GameObject editorCube;
	public float mass = 1f;
	public float drag;
	public float angularDrag;
	/// <summary>
	/// Where the cube's centre of mass sits from its centre, in grid units.
	/// </summary>
	public Vector3 comOffset;
	public Vector3 CubeDisplayRotation;

	/// <summary>
	/// The mass shown to the player in the cube's stats.
	/// </summary>
	public float DisplayedMass
	{
		get { return mass; }
	}

	/// <summary>
	/// Copies the settings of another instance, e.g. onto a copy made at runtime.
	/// </summary>
	public virtual void Init(CubeInstance instance)
	{
		simulationCube = instance.simulationCube;
		editorCube = instance.editorCube;
		mass = instance.mass;
		drag = instance.drag;
		angularDrag = instance.angularDrag;
		comOffset = instance.comOffset;
		CubeDisplayRotation = instance.CubeDisplayRotation;
	}
}
