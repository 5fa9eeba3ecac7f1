using UnityEngine;

namespace CustomClasses.UI
{
    /// <summary>
    /// A hint on the HUD, shown or hidden with its object.
    /// </summary>
    public class UIHint : MonoBehaviour
    {
        public bool isShown
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }
    }
}
