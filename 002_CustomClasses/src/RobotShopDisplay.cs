using Framework.ES;
using Svelto.IoC;

/// <summary>
/// Screen entry for the robot shop; show, hide and state come from the robot shop controller.
/// </summary>
internal sealed class RobotShopDisplay : IComponent, IGUIDisplay
{
    [Inject(true)]
    internal RobotShopController robotShop { private get; set; }

    public GuiScreens screenType { get { return GuiScreens.RobotShop; } }
    public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
    public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyGUINoSwitching; } }
    public bool isScreenBlurred { get { return true; } }

    public GUIShowResult Show()
    {
        return robotShop.Show();
    }

    public bool Hide()
    {
        return robotShop.Hide();
    }

    public bool IsActive()
    {
        return robotShop.IsActive();
    }
}
