/// <summary>
/// Receives a hidden flag through a write-only property.
/// </summary>
public interface IVisibilityTracker
{
    bool isHidden { set; }
}
