/*
 * Public input component that receives the wheel value as a single float.
 */
using Framework.ES;

public interface IHandleMouseWheel : IComponent, IInputComponent
{
    void HandleWheel(float val);
}
