/// <summary>
/// Clockwise from the top left, values 0 to 3.
/// </summary>
public enum CornerDirection : int
{
    TopLeft = 0,
    TopRight = 1,
    BottomRight = 2,
    BottomLeft = 3,
}
