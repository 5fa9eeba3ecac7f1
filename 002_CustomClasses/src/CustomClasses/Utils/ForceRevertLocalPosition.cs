/*
 * Snaps this object's local position back to where it was at Awake. It does this on every late
 * tick, or once each updateTimestep seconds of accumulated tick time.
 */
using Framework.Tick;
using UnityEngine;

namespace CustomClasses.Utils
{
    internal class ForceRevertLocalPosition : MonoBehaviour, ILateTickable
    {
        public float updateTimestep = 1f;

        private float _updateTimer = 0;

        private Vector3 _originalLocalPosition;

        private Transform T;

        private void Awake()
        {
            this.T = transform;
            _originalLocalPosition = T.localPosition;
        }

        private void OnEnable()
        {
            _updateTimer = 0;
            TickBehaviour.Instance.AddLate(this);
        }

        private void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }

        public void LateTick(float deltaSec)
        {
            // A timestep of 0 reverts on every late tick and never touches the timer.
            if (updateTimestep == 0)
            {
                RevertPosition();
                return;
            }

            this._updateTimer += deltaSec;

            if (this._updateTimer > updateTimestep)
            {
                RevertPosition();

                // The loop keeps only the leftover time, so a long gap still produces just one
                // revert. With a 1 s step and 2.5 s accumulated, one revert happens and 0.5 s
                // remains.
                while (this._updateTimer > updateTimestep)
                {
                    _updateTimer -= updateTimestep;
                }
            }
        }

        internal void RevertPosition()
        {
            T.localPosition = _originalLocalPosition;
        }
    }
}
