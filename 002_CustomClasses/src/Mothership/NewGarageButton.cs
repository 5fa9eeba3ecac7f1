using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// The button that buys a new garage bay, paid in galaxy cash or, once marked, in robot points.
    /// </summary>
    public sealed class NewGarageButton : MonoBehaviour
    {
        public UILabel[] newGaragePriceLabel;
        public GameObject galaxyCashIcon;
        public GameObject robopointIcon;

        public void MarkAsRobopointButton()
        {
            if (galaxyCashIcon != null)
                galaxyCashIcon.SetActive(false);
            if (robopointIcon != null)
                robopointIcon.SetActive(true);
        }
    }
}
