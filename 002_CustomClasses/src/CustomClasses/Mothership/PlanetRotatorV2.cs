/*
 * Spins its transform at a fixed rate from its starting rotation, driven by elapsed time on the
 * late tick while enabled; a child named MarsAtmosphere is moved to the parent so it doesn't spin.
 */
using Framework.Tick;
using UnityEngine;


namespace CustomClasses.Mothership
{
    public class PlanetRotatorV2 : MonoBehaviour, ILateTickable
    {
        public Vector3 rotationVector;
        Vector3 _baseRotation;

        Transform T;


        private void Awake()
        {
            T = this.transform;
            _baseRotation = T.localEulerAngles;

            foreach (Transform t in T)
            {
                if (t.gameObject.name == "MarsAtmosphere")
                {
                    t.SetParent(T.parent);
                }
            }
        }

        public void LateTick(float deltaSec)
        {
            // Absolute, not accumulated: with rotationVector (0, 2, 0), 30 seconds of time gives
            // the base angle plus 60 degrees about y.
            T.localEulerAngles = _baseRotation + rotationVector * TimeC.time;
        }

        void OnEnable()
        {
            TickBehaviour.Instance.AddLate(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }
    }
}
