namespace CustomClasses.Utils
{
    using System;
    using UnityEngine;

    /// <summary>
    /// MonoBehaviour component that is managed by GUIDrawerEngine.
    /// Users are discouraged from attaching this to a GameObject.
    /// </summary>
    internal class GUIDrawerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// One callback at a time; registering again replaces the previous one.
        /// </summary>
        private Action _callback;

        private void OnGUI()
        {
            if (_callback != null) _callback();
        }

        internal void RegisterCallback(Action callback)
        {
            _callback = callback;
        }
    }
}
