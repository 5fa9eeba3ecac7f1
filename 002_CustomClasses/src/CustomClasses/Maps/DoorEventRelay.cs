using UnityEngine.Events;
using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// This script simply relays events to the UnityEvents.
    /// We cannot create our own events as this is the closest we get to using events for UnityEngine.
    /// </summary>
    class DoorEventRelay : MonoBehaviour
    {
        public UnityEvent OnStartOpening;
        public UnityEvent OnFinishOpening;

        public UnityEvent OnStartClosing;
        public UnityEvent OnFinishClosing;

        public UnityEvent OnStartMoving;
        public UnityEvent OnFinishMoving;
    }
}
