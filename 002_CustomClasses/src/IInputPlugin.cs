/*
 * Component that executes input handling and registers or unregisters IInputComponent instances.
 */
using Framework.ES;

public interface IInputPlugin : IComponent
{
    void Execute();
    void RegisterComponent(IInputComponent component);
    void UnregisterComponent(IInputComponent component);
}
