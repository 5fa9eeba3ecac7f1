/*
 * Adapts CubeSelector to the GUI screen system, reporting a blurred full-screen interface and
 * forwarding Show, Hide and IsActive to the selector.
 */
using System;
using Framework.ES;
using Svelto.IoC;

internal sealed class CubeSelectorDisplay : IComponent, IGUIDisplay
{
    [Inject(true)]
    public GUIInputController guiInputController { private get; set; }
    /// <summary>
    /// Set by CubeSelector.Start; Show, Hide and IsActive dereference it, so they need that to have
    /// run.
    /// </summary>
    public CubeSelector cubeSelector;

    public event Action OnShowCubeSelector = () => { };
    public GuiScreens screenType { get { return GuiScreens.CubeSelector; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
    public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyGUINoSwitching; } }
    public bool isScreenBlurred { get { return true; } }

    public GUIShowResult Show()
    {
        cubeSelector.Show();
        OnShowCubeSelector();
        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        cubeSelector.Hide();
        return true;
    }

    public bool IsActive()
    {
        return cubeSelector.IsActive();
    }

    public void HideScreenOnCubeSelect()
    {
        // Routes the close through the input controller with this screen's id.
        guiInputController.ChangeScreenState(GuiScreens.CubeSelector, GuiInputType.Hide);
    }
}
