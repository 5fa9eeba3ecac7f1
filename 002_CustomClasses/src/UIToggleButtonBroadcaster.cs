using UnityEngine;

/// <summary>
/// One button of a toggle group: clicking it shows its toggle object and hides the others in the
/// group.
/// </summary>
public sealed class UIToggleButtonBroadcaster : MonoBehaviour
{
    public GameObject toggleObject;

    public void OnClick()
    {
        UIToggleButtonGroup group = GetComponentInParent<UIToggleButtonGroup>();
        if (group != null)
            group.Select(this);
        else
            SetToggled(true);
    }

    internal void SetToggled(bool toggled)
    {
        if (toggleObject != null)
            toggleObject.SetActive(toggled);
    }
}
