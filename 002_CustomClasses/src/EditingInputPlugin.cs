/*
 * On each Execute, polls InputRemapper once and packs the editing actions of this call into a new
 * InputEditingData. It then raises one event that every component registered as
 * IHandleEditingInput receives. Most actions fire when their button is released. Undo fires on
 * press, then repeats while held after a delay, and both undo paths require that no GUI screen is
 * active. Opposite pairs such as nudge left and right use else-if, so when both are released
 * together the first of the pair wins.
 */
using System;

using UnityEngine;

internal sealed class EditingInputPlugin : Framework.ES.IComponent, IInputPlugin
{
    public EditingInputPlugin(GUIInputController guiInputController)
    {
        this.guiInputController = guiInputController;
    }

    /// <summary>
    /// Components that don't implement IHandleEditingInput are ignored; registering a component
    /// twice subscribes it twice, and each unregister removes one subscription.
    /// </summary>
    public void RegisterComponent(IInputComponent component)
    {
        if (component is IHandleEditingInput)
        {
            this.OnEditingInput += (component as IHandleEditingInput).HandleEditingInput;
        }
    }

    public void UnregisterComponent(IInputComponent component)
    {
        if (component is IHandleEditingInput)
        {
            this.OnEditingInput -= (component as IHandleEditingInput).HandleEditingInput;
        }
    }

    public void Execute()
    {
        InputEditingData inputEditingData = new InputEditingData();
        // Releasing the rotate button sets rotation to 1 and overrides the axis value for this
        // call.
        if (InputRemapper.Instance.GetButtonUp("Rotate Cursor Button"))
        {
            inputEditingData.Set(EditingInputAxis.ROTATE_CUBE, 1f); 
        }
        else
        {
            float axis = InputRemapper.Instance.GetAxis("Rotate Cursor");
            inputEditingData.Set(EditingInputAxis.ROTATE_CUBE, axis);
        }
        
        if (InputRemapper.Instance.GetButtonUp("Quit"))
        {
            inputEditingData.Set(EditingInputAxis.QUIT, 1f);
        }
        
        if (InputRemapper.Instance.GetButtonUp("MirrorMode"))
        {
            inputEditingData.Set(EditingInputAxis.MIRROR_MODE, 1f);
        }

        if (InputRemapper.Instance.GetButtonUp("ToggleComIndicator"))
        {
            inputEditingData.Set(EditingInputAxis.TOGGLE_COM_WIDGET, 1f);
        }
        
        if (InputRemapper.Instance.GetButtonUp("MoveMirrorLineLeft"))
        {
            inputEditingData.Set(EditingInputAxis.MOVE_MIRROR_LINE, -1f);
        }
        else if (InputRemapper.Instance.GetButtonUp("MoveMirrorLineRight"))
        {
            inputEditingData.Set(EditingInputAxis.MOVE_MIRROR_LINE, 1f);
        }

        // The press records both the time and the fixed frame, so the held branch waits
        // UNDO_MIN_HOLD_TIME_FOR_RAPID and never repeats within the same fixed frame.
        if (InputRemapper.Instance.GetButtonDown(InputActions.UNDO_ACTION))
        {
            if (guiInputController.GetActiveScreen() == GuiScreens.None)
            {
                inputEditingData.Set(EditingInputAxis.UNDO, 1f);
                _undoHeldStart = TimeC.timeSinceLevelLoad;
                _lastUndoFixedFrame = TimeC.fixedFramesSinceSceneStart;
            }
        }
        else if (InputRemapper.Instance.GetButton(InputActions.UNDO_ACTION) && _undoHeldStart < Time.timeSinceLevelLoad - UNDO_MIN_HOLD_TIME_FOR_RAPID 
            && _lastUndoFixedFrame != TimeC.fixedFramesSinceSceneStart 
            && (TimeC.fixedFramesSinceSceneStart % 2 == 0) 
            && guiInputController.GetActiveScreen() == GuiScreens.None)
        {
            // Rapid undo fires only when the button is held more than 1.2 seconds after the press,
            // on an even fixed frame not yet used: with a press at 10.0 s, repeats start after
            // 11.2 s at roughly every other fixed step.
            inputEditingData.Set(EditingInputAxis.UNDO, 1f);
            _lastUndoFixedFrame = TimeC.fixedFramesSinceSceneStart;
        }

        if (InputRemapper.Instance.GetButtonUp("NudgeRight"))
        {
            inputEditingData.Set(EditingInputAxis.NUDGE_ROBOT_X, 1f);
        }
        else if (InputRemapper.Instance.GetButtonUp("NudgeLeft"))
        {
            inputEditingData.Set(EditingInputAxis.NUDGE_ROBOT_X, -1f);
        }

        if (InputRemapper.Instance.GetButtonUp("NudgeUp"))
        {
            inputEditingData.Set(EditingInputAxis.NUDGE_ROBOT_Y, 1f);
        }
        else if (InputRemapper.Instance.GetButtonUp("NudgeDown"))
        {
            inputEditingData.Set(EditingInputAxis.NUDGE_ROBOT_Y, -1f);
        }

        if (InputRemapper.Instance.GetButtonUp("NudgeForward"))
        {
            inputEditingData.Set(EditingInputAxis.NUDGE_ROBOT_Z, 1f);
        }
        else if (InputRemapper.Instance.GetButtonUp("NudgeBack"))
        {
            inputEditingData.Set(EditingInputAxis.NUDGE_ROBOT_Z, -1f);
        }

        // Multiplier reads the held state rather than a release, so it stays set on every call
        // while the key is down.
        if (InputRemapper.Instance.GetButton("Multiplier"))
        {
            inputEditingData.Set(EditingInputAxis.MULTIPLIER, 1f);
        }
        // The event starts with an empty delegate, so it can be raised with no subscribers.
        this.OnEditingInput(inputEditingData);
    }

    private event Action<InputEditingData> OnEditingInput = delegate { };

    private const float UNDO_MIN_HOLD_TIME_FOR_RAPID = 1.2f;

    private float _undoHeldStart;

    private int _lastUndoFixedFrame;
    
    private readonly GUIInputController guiInputController;
}
