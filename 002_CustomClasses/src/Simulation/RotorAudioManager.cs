/*
 * Plays one looping rotor sound for a rigidbody and drives that sound's LOAD parameter. The
 * constructor creates a child object under the rigidbody's transform to carry the sound.
 * RegisterRotor and UnregisterRotor recompute an average audio level from the registered rotors
 * and switch the loop whenever the resulting name changes. Tick keeps the sound at the centre of
 * mass and pushes the externally set power value each frame.
 */
namespace Simulation
{
    internal sealed class RotorAudioManager : Framework.Tick.ITickable
    {
        public RotorAudioManager(UnityEngine.Rigidbody rb)
        {
            _rb = rb;
            _audioObj = new UnityEngine.GameObject("RotorAudioSource");
            _audioPoint = _audioObj.transform;
            _audioPoint.parent = _rb.GetComponent<UnityEngine.Transform>();
            _audioPoint.localRotation = UnityEngine.Quaternion.identity;
            _audioPoint.localScale = UnityEngine.Vector3.one;
        }

        private System.Collections.Generic.List<CubeRotor> _rotors = new System.Collections.Generic.List<CubeRotor>();
        private UnityEngine.Rigidbody _rb;
        private UnityEngine.Transform _audioPoint;
        private UnityEngine.GameObject _audioObj;
        private System.Int32 _audioLevel = 1;
        /// <summary>
        /// Empty until the first rotor registers; the first switch posts a stop for this empty name
        /// before playing the real loop.
        /// </summary>
        private System.String _playingAudio = string.Empty;

        public System.Single power { private get; set; }

        private const System.String AUDIO_LOOP_NAME = "RotorBlades_L";
        private const System.String AUDIO_PARAM = "LOAD";

        public void RegisterRotor(CubeRotor rotor)
        {
            _rotors.Add(rotor);
            CalculateAverageLevel();
        }

        public void UnregisterRotor(CubeRotor rotor)
        {
            _rotors.Remove(rotor);
            CalculateAverageLevel();
        }

        public void Tick(System.Single deltaTime)
        {
            // centerOfMass is in the rigidbody's local space, which matches localPosition because
            // the audio object is parented to that rigidbody's transform.
            _audioPoint.localPosition = _rb.centerOfMass;
            Fabric.EventManager.Instance.SetParameter(_playingAudio, AUDIO_PARAM, power, _audioObj);
        }

        private void CalculateAverageLevel()
        {
            // Avoids dividing by zero; the level and the playing loop are left as they were.
            if (_rotors.Count == 0)
            {
                return;
            }
            float total = 0f;
            for (int i = 0; i < _rotors.Count; i++)
            {
                // Level 3 is counted as 2. For example, rotors at levels 1 and 3 give (1+2)/2 =
                // 1.5, which RoundToInt turns into 2, so the loop is "RotorBlades_L2".
                if (_rotors[i].audioLevel == 3)
                {
                    total += 2f;
                }
                else
                {
                    total += _rotors[i].audioLevel;
                }
            }
            _audioLevel = UnityEngine.Mathf.RoundToInt(total / _rotors.Count);
            string audioName = AUDIO_LOOP_NAME + _audioLevel.ToString();
            // The loop is restarted only when the rounded level changes, not on every register or
            // unregister.
            if (audioName != _playingAudio)
            {
                Fabric.EventManager.Instance.PostEvent(_playingAudio, Fabric.EventAction.StopSound, null, _audioObj);
                _playingAudio = audioName;
                Fabric.EventManager.Instance.PostEvent(_playingAudio, Fabric.EventAction.PlaySound, null, _audioObj);
            }
        }
    }
}
