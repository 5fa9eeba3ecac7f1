/*
 * Polls input on every tick and turns key presses into screen requests on GUIInputController,
 * which applies the shortcut-mode rules. Nothing is polled while the mode is Off, and in
 * AnyKeyClear mode any key clears the screens. Otherwise named remapped buttons are checked in a
 * fixed order and the first one pressed wins, so at most one screen request is made per tick.
 */
using Framework.Tick;

internal sealed class GUIShortcutTicker : ITickable
{
    private GUIInputController _inputController;
    
    public GUIShortcutTicker(GUIInputController inputController)
    {
        _inputController = inputController;
    }

    public void Tick(float delta)
    {
        if (_inputController.GetShortCutMode() == ShortCutMode.Off)
            return;
        
        if (_inputController.GetShortCutMode() == ShortCutMode.AnyKeyClear)
        {
            if (UnityEngine.Input.anyKeyDown)
            {
                // The screen argument is not used in AnyKeyClear mode; the controller clears all
                // screens.
                _inputController.ToggleScreenViaShortcut(GuiScreens.None);
                return;
            }
        }
        else
        {
            // Both buttons open the same dialogue; the order of these checks sets the priority
            // when several buttons go down in the same frame.
            if (InputRemapper.Instance.GetButtonDown("ToggleTopBar") || InputRemapper.Instance.GetButtonDown("SwitchWorld"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.EnterPlanetDialogue);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("ToggleCubeSelect"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.CubeSelector);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("ToggleCubeDepot"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.CubeDepot);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("ToggleTechTree"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.TechTree);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("ToggleGalaxyCashShop"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.GalaxyCash);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("ToggleGarage"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.Garage);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("TogglePremium"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.BuyPremium);
                return;
            }
            
            if (InputRemapper.Instance.GetButtonDown("ToggleSocial"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.Social);
                return;
            }
            
            // Quit maps to the pause menu, which the controller turns into closing the open screen
            // when one is up.
            if (InputRemapper.Instance.GetButtonDown("Quit"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.PauseMenu);
                return;
            }

            // Checked last, so any button above that is pressed in the same frame takes
            // precedence.
            if (InputRemapper.Instance.GetButtonDown("ToggleRobotShop"))
            {
                _inputController.ToggleScreenViaShortcut(GuiScreens.RobotShop);
            }
        }
    }
}
