/*
 * Polls Unity mouse state on each Execute call and forwards it to registered components through
 * two events. Components join by the handler interfaces they implement, so one implementing both
 * receives buttons and wheel.
 */
using Framework.ES;
using UnityEngine;

internal sealed class MouseInputPlugin : IComponent, IInputPlugin
{
    /// <summary>
    /// Initialised with an empty handler so Execute can invoke without a null check when nothing is
    /// registered.
    /// </summary>
    event System.Action<InputMouseData> OnMouseButton = (a) => { };
    event System.Action<float> OnMouseWheel = (a) => { };

    public void RegisterComponent(IInputComponent component)
    {
        if (component is IHandleMouseButtons)
            OnMouseButton += (component as IHandleMouseButtons).HandleButton;

        if (component is IHandleMouseWheel)
            OnMouseWheel += (component as IHandleMouseWheel).HandleWheel;
    }

    public void UnregisterComponent(IInputComponent component)
    {
        // Removing the same method group unsubscribes, because delegates compare equal by target
        // and method.
        if (component is IHandleMouseButtons)
            OnMouseButton -= (component as IHandleMouseButtons).HandleButton;

        if (component is IHandleMouseWheel)
            OnMouseWheel -= (component as IHandleMouseWheel).HandleWheel;
    }

    public void Execute()
    {
        // On the press frame a button reports CLICK and then DOWN, since both queries are true.
        if (Input.GetMouseButtonDown(0))
            OnMouseButton(new InputMouseData(MouseButton.LEFT, MouseButtonState.CLICK, Input.mousePosition));

        if (Input.GetMouseButton(0))
            OnMouseButton(new InputMouseData(MouseButton.LEFT, MouseButtonState.DOWN, Input.mousePosition));

        if (Input.GetMouseButtonDown(1))
            OnMouseButton(new InputMouseData(MouseButton.RIGHT, MouseButtonState.CLICK, Input.mousePosition));

        if (Input.GetMouseButton(1))
            OnMouseButton(new InputMouseData(MouseButton.RIGHT, MouseButtonState.DOWN, Input.mousePosition));

        // Only the right button reports UP.
        if (Input.GetMouseButtonUp(1))
            OnMouseButton(new InputMouseData(MouseButton.RIGHT, MouseButtonState.UP, Input.mousePosition));

        if (Input.GetMouseButtonDown(2))
            OnMouseButton(new InputMouseData(MouseButton.MIDDLE, MouseButtonState.CLICK, Input.mousePosition));

        if (Input.GetMouseButton(2))
            OnMouseButton(new InputMouseData(MouseButton.MIDDLE, MouseButtonState.DOWN, Input.mousePosition));

        // Any nonzero scroll delta, positive or negative, is passed through unchanged.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
            OnMouseWheel(Input.GetAxis("Mouse ScrollWheel"));    
    }
}
