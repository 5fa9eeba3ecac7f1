using UnityEngine;

/// <summary>
/// The garage camera: it looks at the robot being shown from above a minimum height. While any
/// screen holds a lock on it, it stays where it is.
/// </summary>
internal sealed class CameraPreview
{
	const float VIEW_DISTANCE = 10f;

	Vector3 _target;
	float _minY = float.MinValue;
	int _locks;

	public void SetTarget(Vector3 target)
	{
		_target = target;
	}

	public void SetMinY(float minY)
	{
		_minY = minY;
	}

	public void AddLock()
	{
		_locks++;
	}

	public void RemoveLock()
	{
		if (_locks > 0)
			_locks--;
	}

	/// <summary>
	/// Places the camera at the view distance from the target, keeping its current direction.
	/// </summary>
	public void OnActivate()
	{
		Camera camera = Camera.main;
		if (_locks > 0 || camera == null)
			return;

		Transform cameraTransform = camera.transform;
		Vector3 position = _target - cameraTransform.forward * VIEW_DISTANCE;
		position.y = Mathf.Max(position.y, _minY);
		cameraTransform.position = position;
		cameraTransform.LookAt(_target);
	}
}
