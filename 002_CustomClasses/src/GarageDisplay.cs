using System;
using Framework.ES;
using Svelto.IoC;

/// <summary>
/// Screen entry for the garage; the garage presenter shows its view, and listeners hear when the
/// garage opens and closes.
/// </summary>
internal sealed class GarageDisplay : IComponent, IGUIDisplay
{
    [Inject(true)]
    internal GaragePresenter garage { private get; set; }

    public event Action OnShowGarage = delegate { };
    public event Action OnHideGarage = delegate { };

    public GuiScreens screenType { get { return GuiScreens.Garage; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
    public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyGUINoSwitching; } }
    public bool isScreenBlurred { get { return true; } }

    public GUIShowResult Show()
    {
        garage.ShowGarage();
        OnShowGarage();
        return GUIShowResult.Showed;
    }

    public bool Hide()
    {
        garage.HideGarage();
        OnHideGarage();
        return true;
    }

    public bool IsActive()
    {
        return garage.IsGarageActive();
    }
}
