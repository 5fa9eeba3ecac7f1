/*
 * Input component told, as a bool, whether the world-switch button is down.
 */
using Framework.ES;

internal interface IHandleWorldSwitchInput : IComponent, IInputComponent
{
    void HandleWorldSwitchInput(bool buttonDown);
}
