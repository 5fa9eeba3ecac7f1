/*
 * Input component that receives InputMouseData for button handling.
 */
using Framework.ES;

internal interface IHandleMouseButtons : IComponent, IInputComponent
{
    void HandleButton(InputMouseData data);
}
