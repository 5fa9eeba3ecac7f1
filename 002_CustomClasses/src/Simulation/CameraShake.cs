using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Shakes the camera it sits on: each frame of a shake offsets it randomly, fading out over the
    /// shake's duration, then puts it back.
    /// </summary>
    public sealed class CameraShake : MonoBehaviour
    {
        float _duration;
        float _magnitude;
        float _timeLeft;
        Vector3 _offset;

        public void StartShake(float duration, float magnitude)
        {
            // A weaker shake does not cut a stronger one short.
            if (_timeLeft > 0f && magnitude * duration < _magnitude * _timeLeft)
                return;

            _duration = duration;
            _magnitude = magnitude;
            _timeLeft = duration;
        }

        void LateUpdate()
        {
            transform.localPosition -= _offset;
            _offset = Vector3.zero;

            if (_timeLeft <= 0f)
                return;

            _timeLeft -= Time.deltaTime;
            float strength = _magnitude * Mathf.Clamp01(_timeLeft / _duration);
            _offset = Random.insideUnitSphere * strength;
            transform.localPosition += _offset;
        }
    }
}
