/*
 * Acts as both IComponent and IInputComponent to receive InputCharacterData.
 */
using Framework.ES;

internal interface IHandleCharacterInput : IComponent, IInputComponent
{
    void HandleCharacterInput(InputCharacterData data);
}
