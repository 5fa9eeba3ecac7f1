/// <summary>
/// Four tower positions numbered 0 to 3, clockwise from the top; count equals 4.
/// </summary>
internal enum FusionTowerPosition : int
{
    top = 0,
    right = 1,
    bot = 2,
    left = 3,
    count = 4,
}
