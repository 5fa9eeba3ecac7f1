/// <summary>
/// Receives the new screen width and height as integers when notified.
/// </summary>
internal interface IHUDResolutionChangeListener
{
    void OnResolutionChanged(int width, int height);
}
