/// <summary>
/// A show, hide or toggle request for a GUI screen, numbered 0 to 2.
/// </summary>
public enum GuiInputType : int
{
    Show = 0,
    Hide = 1,
    Toggle = 2,
}
