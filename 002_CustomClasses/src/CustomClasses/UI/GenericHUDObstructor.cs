namespace CustomClasses.UI
{
    using UnityEngine;

    /// <summary>
    /// When attached to a GameObject, when that GameObject is enabled it will call AddObstructor() on HUDEngine.
    /// Alternately, when disabled it will call RemoveObstructor() on HUDEngine.
    /// 
    /// This class exists just so you can disable a GameObject and have it remove its obstructor that way.
    /// </summary>
    public class GenericHUDObstructor : MonoBehaviour, IDontInject
    {
        /// <summary>
        /// Every enable adds one obstructor and the matching disable removes it, keeping the
        /// HUDEngine count balanced.
        /// </summary>
        private void OnEnable()
        {
            HUDEngine.AddObstructor();
        }

        private void OnDisable()
        {
            HUDEngine.RemoveObstructor();
        }
    }
}
