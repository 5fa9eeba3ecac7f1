using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// A row of buttons of which one is selected: the selected button's target is shown, the
    /// others' are hidden.
    /// </summary>
    public sealed class UIToggleLabelGroup : MonoBehaviour
    {
        public UIButton[] buttonGOs = new UIButton[0];

        public void SelectedButton(GameObject selected)
        {
            for (int i = 0; i < buttonGOs.Length; i++)
            {
                UIButton button = buttonGOs[i];
                if (button != null && button.tweenTarget != null)
                    button.tweenTarget.SetActive(button.tweenTarget == selected);
            }
        }
    }
}
