using UnityEngine;

/// <summary>
/// Keeps at most one of its child toggle buttons toggled. Enabling it clears the selection.
/// </summary>
public sealed class UIToggleButtonGroup : MonoBehaviour
{
    public void OnEnable()
    {
        Select(null);
    }

    internal void Select(UIToggleButtonBroadcaster selected)
    {
        foreach (UIToggleButtonBroadcaster button in GetComponentsInChildren<UIToggleButtonBroadcaster>(true))
            button.SetToggled(button == selected);
    }
}
