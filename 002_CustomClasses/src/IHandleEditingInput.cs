/*
 * Input component, also an IComponent, that receives InputEditingData.
 */
using Framework.ES;

internal interface IHandleEditingInput : IComponent, IInputComponent
{
    void HandleEditingInput(InputEditingData data);
}
