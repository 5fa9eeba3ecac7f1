/*
 * Reads input through InputRemapper into an InputCharacterData and sends it to every
 * IHandleCharacterInput component registered on the OnCharacterInput event. Cursor mode decides
 * what is read. Lock reads everything. LockNoKeyInput reads only mouse look and camera zoom. Any
 * other mode reads nothing. Movement and action input also waits for the game start dispatcher's
 * callback, unless no dispatcher was given. In replay state only look, zoom and Fire 2 are sent.
 * ExecuteWhileDisabled sends an empty data set instead.
 */
using UnityEngine;
using System;
using Framework.ES;

class CharacterInputPlugin:IComponent, IInputPlugin, IInputPluginWhileDisabled
{
	protected const float MOUSE_WHEEL_SENSITIVITY = 0.1f;
	
    /// <summary>
    /// Starting with an empty delegate means invoking the event with no subscribers does not throw
    /// a NullReferenceException.
    /// </summary>
    protected event Action<InputCharacterData> OnCharacterInput = delegate {};
	
	/// <summary>
	/// These hold the highest wheel step count already reported during the current scroll. They
	/// reset to zero once the zoom axis reads zero.
	/// </summary>
	protected int _zoomInSteps;
    protected int _zoomOutSteps;

    protected bool _started;
    protected bool _parseInput = true;
    protected bool _parseMouseInputOnly = true;

	public CharacterInputPlugin(ICursorMode cursorMode, Simulation.GameStartDispatcher gameStartDispatcher)
    {
        cursorMode.OnSwitch += OnCursorModeChange;
        // A null dispatcher means there is no start to wait for, so input counts as started at
        // once.
        _started = gameStartDispatcher == null;
        if (!_started) gameStartDispatcher.Register(OnGameStart);
	}

    void OnGameStart()
    {
        _started = true;
    }

    public void OnCursorModeChange(Mode cursorMode)
    {
        // Both flags are cleared first, so any mode not named in the switch leaves all input off.
        _parseInput = false;
        _parseMouseInputOnly = false;
        switch (cursorMode)
        {
            case Mode.Lock:
                _parseInput = true;
                return;
            case Mode.LockNoKeyInput:
                _parseMouseInputOnly = true;
                return;
        }
    }

	public void RegisterComponent(IInputComponent component)
	{
		// Registering the same component twice subscribes its handler twice, and it is then called
		// twice per Execute.
		if (component is IHandleCharacterInput)
			OnCharacterInput += (component as IHandleCharacterInput).HandleCharacterInput;
	}

	public void UnregisterComponent(IInputComponent component)
	{
		if (component is IHandleCharacterInput)
			OnCharacterInput -= (component as IHandleCharacterInput).HandleCharacterInput;
	}

    public void ExecuteWhileDisabled()
    {
        InputCharacterData inputData = new InputCharacterData();
        OnCharacterInput(inputData);
    }

	public virtual void Execute()
	{
        InputCharacterData inputData = new InputCharacterData();
        
        // Mouse look and camera zoom are read in both Lock and LockNoKeyInput.
        if (_parseInput || _parseMouseInputOnly)
        {
            //mouse
            float x = InputRemapper.Instance.GetAxis("MouseX");
            if (x != 0) 
                inputData.Set(CharacterInputAxis.MOUSE_X, x);
            float y = InputRemapper.Instance.GetAxis("MouseY");
            if (y != 0)
                inputData.Set(CharacterInputAxis.MOUSE_Y, y); 

            //Zoom camera
            float zoom = InputRemapper.Instance.GetAxis("ZoomCamera");
            if (zoom != 0)
                inputData.Set(CharacterInputAxis.ZOOM_IN_OUT, zoom);
        }

        // The replay path returns early with the mouse and zoom values already set. It skips all
        // movement and action input.
        if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
        {
            //while replaying, we need to pass on the jump button so we can exit the replay mode
            //passing the danger here is irrelevant as the character will be, at worst, stuck in a T-Pose when the replay runs out
            //so we don't care about the overall safety of the authority, but we care about the user being able to exit
            //there for we need to parse the fire2 input (= jump) by itself
            float fire2 = InputRemapper.Instance.GetAxis("Fire 2");
            inputData.Set(CharacterInputAxis.FIRE_2, fire2); //the authority will throw this away

            OnCharacterInput(inputData);
            return;
        }

        // Movement and action input needs full Lock mode and the game start signal.
        if (_parseInput && _started)
        {
            // move
            float horizontal = InputRemapper.Instance.GetAxis("Horizontal");
            if (horizontal != 0)
            {
                horizontal = Mathf.Clamp(horizontal, -1.0f, 1.0f);
                inputData.Set(CharacterInputAxis.HORIZONTAL, horizontal);
            }

            float vertical = InputRemapper.Instance.GetAxis("Vertical");
            if (vertical != 0)
            {
                vertical = Mathf.Clamp(vertical, -1.0f, 1.0f);
                inputData.Set(CharacterInputAxis.VERTICAL, vertical);
            }

            if (InputRemapper.Instance.GetButton("Jump"))
                inputData.Set(CharacterInputAxis.JUMP, (float)1.0);

            if (InputRemapper.Instance.GetButton("Crouch"))
                inputData.Set(CharacterInputAxis.CROUCH, (float)1.0);

            if (InputRemapper.Instance.GetButton("PulseAR"))
                inputData.Set(CharacterInputAxis.PULSE_AR, (float)1.0);

            if (InputRemapper.Instance.GetButton("ToggleLights"))
                inputData.Set(CharacterInputAxis.TOGGLE_LIGHT, (float)1.0);

            // fire
            float fire1 = InputRemapper.Instance.GetAxis("Fire 1");
            if (fire1 != 0)
                inputData.Set(CharacterInputAxis.FIRE_1, fire1);

            float fire2 = InputRemapper.Instance.GetAxis("Fire 2");
            // Unlike Fire 1, Fire 2 is set even when it reads zero, so handlers also get the
            // released state.
            inputData.Set(CharacterInputAxis.FIRE_2, fire2);

            // zoom
            float zoomInDelta = InputRemapper.Instance.GetAxis("Zoom In");
            if (zoomInDelta != 0)
            {
                // For example, a delta of 0.25 gives floor(2.5) = 2 steps. If 1 step was reported
                // before, zoom-in fires and 2 is stored. If the next frame still reads 0.25, 2 is
                // not greater than 2, so nothing fires.
                int currentSteps = Mathf.FloorToInt(zoomInDelta / MOUSE_WHEEL_SENSITIVITY);
                if (currentSteps > _zoomInSteps)
                {
                    // This writes the same ZOOM_IN_OUT axis as the ZoomCamera read above.
                    inputData.Set(CharacterInputAxis.ZOOM_IN_OUT, 1.0f);
                    _zoomInSteps = currentSteps;
                }
            }
            else
            {
                _zoomInSteps = 0;
            }

            float zoomOutDelta = InputRemapper.Instance.GetAxis("Zoom Out");
            if (zoomOutDelta != 0)
            {
                int currentSteps = Mathf.FloorToInt(zoomOutDelta / MOUSE_WHEEL_SENSITIVITY);
                if (currentSteps > _zoomOutSteps)
                {
                    // Zoom out is handled after zoom in, so if both step in one frame the -1 is
                    // set last.
                    inputData.Set(CharacterInputAxis.ZOOM_IN_OUT, -1.0f);
                    _zoomOutSteps = currentSteps;
                }
            }
            else
            {
                _zoomOutSteps = 0;
            }

            if (InputRemapper.Instance.GetButton("Spot"))
                inputData.Set(CharacterInputAxis.SPOT, (float)1.0);

            // The weapon, leg and camera toggles are skipped in the Mothership state.
            if (WorldSwitching.GetGameState() != GameState.Mothership)
            {
                // Because of the else, holding reload suppresses the smart-aim toggle in that
                // frame.
                if (InputRemapper.Instance.GetButton(InputActions.RAILGUN_RELOAD_AXIS_NAME))
                    inputData.Set(CharacterInputAxis.RELOAD_RAIL, 1.0f);
                else if (InputRemapper.Instance.GetButtonUp(InputActions.NANO_INTELIGENT_AIM_AXIS_NAME))
                    inputData.Set(CharacterInputAxis.TOGGLE_NANO_SMART_AIM, 1.0f);

                if (InputRemapper.Instance.GetButton(InputActions.DISABLE_LEGS))
                {
                    // The value is 2 on the first frame of the press and 1 on each later frame it
                    // stays held.
                    bool isFreshPressed = InputRemapper.Instance.GetButtonDown(InputActions.DISABLE_LEGS);
                    if (isFreshPressed)
                    {
                        inputData.Set(CharacterInputAxis.TOGGLE_WALKER_LEG_STATE, 2.0f);
                    }
                    else
                    {
                        inputData.Set(CharacterInputAxis.TOGGLE_WALKER_LEG_STATE, 1.0f);
                    }
                }

                if (InputRemapper.Instance.GetButtonDown(InputActions.DISABLE_CAMERA))
                    inputData.Set(CharacterInputAxis.TOGGLE_CAMERA_CUBE, 1.0f);
            }

            if (InputRemapper.Instance.GetButton("SelectCubeType"))
                inputData.Set(CharacterInputAxis.SELECT_CUBE, (float)1.0); 
		}
       
		// The event fires once per Execute, even when no field was set.
		OnCharacterInput(inputData);	
	}
}
