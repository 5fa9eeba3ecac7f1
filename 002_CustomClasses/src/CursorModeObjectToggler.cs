/*
 * Keeps its game object visible only while the cursor is locked. It follows the injected cursor
 * mode's switch event, unsubscribes on destroy, and hides itself again on enable if the mode is
 * free.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class CursorModeObjectToggler : MonoBehaviour, IInitialize
{
    [Inject(true)]
    public ICursorMode cursorMode { private get; set; }

    public void OnDependenciesInjected()
    {
        cursorMode.OnSwitch += ToggleObject;
    }

    private void OnDestroy()
    {
        cursorMode.OnSwitch -= ToggleObject;
    }

    private void OnEnable()
    {
        // The null check covers OnEnable running before injection.
        if (cursorMode != null && cursorMode.currentMode == Mode.Free)
        {
            base.gameObject.SetActive(value: false);
        }
    }

    public void ToggleObject(Mode cursorMode)
    {
        if (cursorMode == Mode.Locked)
        {
            base.gameObject.SetActive(value: true);
        }
        else
        {
            base.gameObject.SetActive(value: false);
        }
    }
}
