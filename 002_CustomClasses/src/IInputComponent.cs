using Framework.ES;

/// <summary>
/// Marks a component that an IInputPlugin may register to receive input.
/// </summary>
public interface IInputComponent : IComponent
{
}
