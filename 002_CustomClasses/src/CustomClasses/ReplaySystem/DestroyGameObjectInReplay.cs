/*
 * Destroys its own object on Awake depending on how ReplayStatic.CompatibilityGameVersion compares
 * with VersionID. With VersionID 5, LowerThan removes it for versions below 5, and AboveOrEqualTo
 * removes it for 5 and up. The check runs once, when the object awakes.
 */
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Destroys gameObject if ReplayStatic.CompatibilityGameVersion is lower than, or above or equal to, VersionID
    /// </summary>
    class DestroyGameObjectInReplay : MonoBehaviour
    {
        [SerializeField]
        internal RemovalControlEnum RemoveWhen;

        [SerializeField]
        internal int VersionID;

        private void Awake()
        {
            if (RemoveWhen == RemovalControlEnum.LowerThan)
            {
                if (ReplayStatic.CompatibilityGameVersion < VersionID)
                {
                    Destroy(gameObject);
                }
            }
            else if (RemoveWhen == RemovalControlEnum.AboveOrEqualTo)
            {
                if (ReplayStatic.CompatibilityGameVersion >= VersionID)
                {
                    Destroy(gameObject);
                }
            }
        }

        public enum RemovalControlEnum
        {
            LowerThan,
            AboveOrEqualTo
        }
    }
}
