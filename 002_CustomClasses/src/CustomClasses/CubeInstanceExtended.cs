/*
 * Adds a display offset and a mass scalar to CubeInstance; Init copies both from the source only
 * when the source is also the extended kind.
 */
using UnityEngine;

namespace CustomClasses
{
    public class CubeInstanceExtended : CubeInstance
    {
        [Header("Additional variables")]
        public Vector3 CubeDisplayOffset = Vector3.zero;
        public float rigidbodyMassScalar = 1;

        public override void Init(CubeInstance instance)
        {
            base.Init(instance);

            CubeInstanceExtended exInstance = instance as CubeInstanceExtended;
            // A plain CubeInstance source leaves this object's current values in place.
            if (exInstance != null)
            {
                CubeDisplayOffset = exInstance.CubeDisplayOffset;
                rigidbodyMassScalar = exInstance.rigidbodyMassScalar;
            }
        }
    }
}
