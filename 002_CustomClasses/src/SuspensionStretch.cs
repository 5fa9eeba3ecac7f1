using UnityEngine;

/// <summary>
/// Stretches a suspension part along its length so that it keeps reaching the part it holds as
/// the suspension moves.
/// </summary>
public sealed class SuspensionStretch : MonoBehaviour, ISuspensionEffect
{
	Transform _target;
	float _restLength;
	Vector3 _restScale;

	public void InitialiseStretch(Transform target)
	{
		_target = target;
		_restScale = transform.localScale;
		_restLength = target != null ? Vector3.Distance(transform.position, target.position) : 0f;
	}

	public void OnTick(float deltaTime)
	{
		if (_target == null || _restLength <= 0f)
			return;

		Vector3 scale = _restScale;
		scale.z *= Vector3.Distance(transform.position, _target.position) / _restLength;
		transform.localScale = scale;
	}
}
