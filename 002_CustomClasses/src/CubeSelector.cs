/*
 * Inventory cube picker: Show activates the object, rebuilds the grid in a child
 * CubeSelectorLayout and logs an analytics event, and a CubeTypeID from the signal chain either
 * fills hotbar slots or closes the screen through CubeSelectorDisplay.
 */
using Framework.ES;
using UnityEngine;
using CustomClasses.Mothership;
using CustomClasses.Hotbar;
using Svelto.Communication.SignalChain;
using Svelto.IoC;

public sealed class CubeSelector : MonoBehaviour, IChainListener, IChainRoot
{
    private bool _isActive;

    [Inject(true)]
    internal CubeHotbarController hotbar { private get; set; }        
    [Inject(true)]
    internal CubeSelectorDisplay cubeSelectorDisplay { private get; set; }

    void Start()
    {
        // Gives the display its back-reference before its Show, Hide or IsActive can run.
        cubeSelectorDisplay.cubeSelector = this;
        Hide();
    }

    public void Show()
    {
        _isActive = true;
        gameObject.SetActive(true);
        var cubeSelectorLayout = gameObject.GetComponentInChildren<CubeSelectorLayout>();
        if (cubeSelectorLayout != null) { cubeSelectorLayout.ShowCubeSelector(); }
        AnalyticsEvent.BI_AccessInventory();
    }

    public void Hide()
    {
        _isActive = false;
        gameObject.SetActive(false);
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Listen<T>(T message)
    {
        if (message is CubeTypeID)
        {
            if (hotbar != null)
            {
                var rightButton = Input.GetMouseButtonUp(1);
                var middleButton = Input.GetMouseButtonUp(2);
                // A right or middle release assigns the cube and keeps the screen open; any other
                // case, or no hotbar, falls through and closes it.
                if (rightButton || middleButton)
                {
                    hotbar.SetCubeInSelectedSlot(message as CubeTypeID?);
                    // Only a right-only release advances; if both buttons come up in one frame the
                    // slot stays put.
                    if (!middleButton)
                    {
                        hotbar.ProgressToNextSlot();
                    }
                    return;
                }
            }
            cubeSelectorDisplay.HideScreenOnCubeSelect();
        }
    }
}
