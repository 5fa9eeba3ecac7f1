using UnityEngine;

/// <summary>
/// Moves the garage character: flies in the facing direction at the configured garage speed,
/// up while jump is held and down while crouch is held, and passes through the robot's cubes.
/// </summary>
[RequireComponent(typeof(CharacterControllerEx))]
public sealed class CharacterMotorEx : MonoBehaviour
{
	const float BASE_SPEED = 5f;

	public Vector3 InputMoveDirection;
	public bool InputJump;
	public bool InputCrouch;

	CharacterControllerEx _controller;
	Collider[] _colliders;

	void Awake()
	{
		_controller = GetComponent<CharacterControllerEx>();
		_colliders = GetComponentsInChildren<Collider>();
	}

	void FixedUpdate()
	{
		float speed = BASE_SPEED;
		if (Config.Current != null)
		{
			speed *= Config.Current.Mothership.GarageBayMovementSpeed;
			if (Input.GetKey(KeyCode.LeftShift))
				speed *= Config.Current.Mothership.GarageBaySprintSpeed;
		}

		Vector3 velocity = transform.rotation * InputMoveDirection * speed;
		if (InputJump)
			velocity += Vector3.up * speed;
		if (InputCrouch)
			velocity -= Vector3.up * speed;

		_controller.Move(velocity);
	}

	/// <summary>
	/// The character never collides with a cube placed in the garage.
	/// </summary>
	internal void UpdateCubeNoclip(CustomClasses.Mothership.EditorCubeRoot cube)
	{
		if (_colliders == null)
			_colliders = GetComponentsInChildren<Collider>();

		Collider[] cubeColliders = cube.GetComponentsInChildren<Collider>();
		for (int i = 0; i < _colliders.Length; i++)
		{
			for (int j = 0; j < cubeColliders.Length; j++)
				Physics.IgnoreCollision(_colliders[i], cubeColliders[j]);
		}
	}
}
