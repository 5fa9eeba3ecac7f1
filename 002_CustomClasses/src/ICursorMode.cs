/*
 * Exposes the current Mode, a switch event carrying a Mode, and calls that push and pop modes.
 */
using System;

public interface ICursorMode
{
    Mode currentMode { get; }

    event Action<Mode> OnSwitch;

    void PushFreeMode();
    void PushNoKeyInputMode();
    void PopFreeMode();
}
