namespace CustomClasses.UI
{
    using UnityEngine;

    /// <summary>
    /// Auto increments and decrements the value in NguiInputBlocker.GenericObstructors when this component is enabled and disabled.
    /// </summary>
    public class GenericNguiObstructor : MonoBehaviour, IDontInject
    {
        private void OnEnable()
        {
            // Enable and disable always come in pairs, so the shared count goes back to its
            // earlier value when this object is turned off.
            NguiInputBlocker.GenericObstructors++;
        }

        private void OnDisable()
        {
            NguiInputBlocker.GenericObstructors--;
        }
    }
}
