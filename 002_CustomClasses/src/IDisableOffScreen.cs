/// <summary>
/// Marks a behaviour that is switched off while its machine is off screen.
/// </summary>
public interface IDisableOffScreen
{
}
