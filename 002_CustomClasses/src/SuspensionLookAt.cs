using UnityEngine;

/// <summary>
/// Keeps a suspension arm pointed at the part it holds (a wheel or track), turning about the
/// machine's up axis; a flipped arm points away from it instead.
/// </summary>
public sealed class SuspensionLookAt : MonoBehaviour, ISuspensionEffect
{
	Transform _target;
	Transform _baseRotation;
	bool _flip;

	public void InitialiseLook(Transform target, Transform baseRotation, bool flip = false)
	{
		_target = target;
		_baseRotation = baseRotation;
		_flip = flip;
	}

	public void OnTick(float deltaTime)
	{
		if (_target == null)
			return;

		Vector3 direction = _target.position - transform.position;
		if (_flip)
			direction = -direction;
		if (direction.sqrMagnitude <= 0f)
			return;

		Vector3 up = _baseRotation != null ? _baseRotation.up : Vector3.up;
		transform.rotation = Quaternion.LookRotation(direction, up);
	}
}
