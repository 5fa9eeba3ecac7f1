/*
 * Adds a new component of the same kind as the original, extended or plain, to the given
 * GameObject; it copies no field values.
 */
using UnityEngine;

namespace CustomClasses
{
    class CubeInstanceFactory
    {
        public static CubeInstance CreateCopyOnGameObject(GameObject gameObjectOn, CubeInstance original)
        {
            if (original is CubeInstanceExtended)
            {
                return gameObjectOn.AddComponent<CubeInstanceExtended>();
            }

            return gameObjectOn.AddComponent<CubeInstance>();
        }
    }
}
