using Framework.ES;
using UnityEngine;

/// <summary>
/// Default HUD element: hidden during the countdown, shown only on the default screens, and hidden
/// while any obstructor is active.
/// </summary>
internal class HUDBehaviourBase : MonoBehaviour, IHUD, IComponent
{
    public virtual bool VisibleInCountdown
    {
        get { return false; }
    }

    public virtual GuiScreens[] ScreenWhitelist
    {
        // Null means the engine falls back to HUDEngine.defaultAllowedScreens.
        get { return null; }
    }

    public virtual bool ShouldBeVisible
    {
        get { return true; }
    }

    public virtual bool CanBeObstructed
    {
        get { return true; }
    }

    public virtual void Build()
    {
        //Default behavior -- does nothing
    }

    public virtual void SetHudActive(bool active)
    {
        this.gameObject.SetActive(active);
    }
}
