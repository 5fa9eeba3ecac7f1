/*
 * Spins this object every tick by rotationVector degrees per second on each axis, and is
 * registered with TickBehaviour only while enabled.
 */
using CustomClasses.Cubes;
using Framework.Tick;
using UnityEngine;

namespace CustomClasses.Utils
{
    internal class Rotator : MonoBehaviour, ITickable, IAlwaysDestroyOnDummyCube
    {
        public DeltaTimeType deltaTimeType;
        public Vector3 rotationVector;

        private Transform T;

        void Awake()
        {
            this.T = transform;
        }

        public void Tick(float deltaTime)
        {
            // The delta passed in by the ticker is replaced by the one deltaTimeType selects. For
            // example, y = 90 with a 0.02 s delta turns the object 1.8° about y.
            deltaTime = deltaTimeType.Resolve();

            T.Rotate(rotationVector.x * deltaTime,
                     rotationVector.y * deltaTime,
                     rotationVector.z * deltaTime);
        }

        void OnEnable()
        {
            TickBehaviour.Instance.Add(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.Remove(this);
        }
    }
}
