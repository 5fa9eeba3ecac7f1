/*
 * A GUI screen component that reports its screen type, top-bar style, shortcut mode and blur, and
 * offers show and hide calls.
 */
using Framework.ES;

internal interface IGUIDisplay : IComponent
{
    GuiScreens screenType { get; }
    TopBarStyle topBarStyle { get; }
    ShortCutMode shortCutMode { get; }
    bool isScreenBlurred { get; }

    GUIShowResult Show();
    bool Hide();
    bool IsActive();
}
