/*
 * Schedules and tracks hints. Hint definitions arrive through SetHintData, and per-hint completion
 * bytes are loaded from a service. Only when that answer arrives does the controller pad the
 * progress list, create the condition checker and start counting down. Tick lowers a countdown
 * while the GUI allows hints, and at zero DisplayHint picks the next eligible hint round-robin,
 * lowest priority value first. Conditions from the checker flow into ConditionCompleted, which
 * activates, pauses or completes hints and saves progress when a hint finishes for good.
 */
using System.Collections.Generic;
using Framework.Tick;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;
using Framework;
using Framework.ES;

internal sealed class HintSystemController : IInitialize, ITickable
{
    #region Variables
    #region External Objects

    [Inject] public IDispatchWorldSwitching worldSwitching { get; private set; }
    [Inject] public IServiceRequestFactory serviceFactory { get; private set; }
    [Inject] public GUIInputController guiInputController { get; private set; }
    [Inject] public TopBarDisplay topBarDisplay { get; private set; }
    [Inject] public IEntitySystemContext root { private get; set; }

    /// <summary>
    /// Assigned from outside; Tick does nothing while it is null.
    /// </summary>
    public HintSystemWidget hintWidget;

    #endregion External Objects

    public List<Hint> hints;

    /// <summary>
    /// One byte per hint, parallel to hints: 0 means pending, 1 means finished. The whole list is
    /// saved on each completion.
    /// </summary>
    private List<byte> _hintProgress;
    private float _hintPeriod;
    /// <summary>
    /// Countdown to the next display attempt. It is reset to _hintPeriod plus the widget's duration
    /// after each shown hint, and replaced by ConditionCompleted when a hint becomes available with
    /// an initial wait.
    /// </summary>
    private float _timeToHint;
    /// <summary>
    /// Index of the last chosen hint. Starting at -1 makes the first search begin at index 0, and
    /// each later search resumes after this index.
    /// </summary>
    private int _hintIndex = -1;
    /// <summary>
    /// Upper bound for the priority passes in DisplayHint; it starts at 0 and only grows.
    /// </summary>
    private int _highestHintPriority;

    private HintSystemConditionChecker _conditionChecker;

    private bool _isWorkshop;
    private bool _loaded;
    #endregion Variables

    #region IInitialize overrides
    public void OnDependenciesInjected()
    {
        guiInputController.OnScreenStateChange += OnOpenGUIScreen;
        // The switch event's flag is stored directly as the workshop state that IsCorrectMode
        // reads; it starts as true until the first switch.
        worldSwitching.OnWorldJustSwitched += (bool loaded) => { _isWorkshop = loaded; };

        _isWorkshop = true;
    }

    #endregion IInitialize overrides
    #region External Methods

    public void InitialiseMachineEvents(BaseWeapon[] weapons)
    {
        _conditionChecker.InitialiseHintsForMachine(weapons);
    }

    #endregion External Methods
    #region Setup Methods

    public void SetHintData(List<Hint> hints, float hintPeriod)
    {
        if (this.hints == null)
        {
            // Only the first call copies the list. Later calls keep the existing hints but still
            // update the period and reload progress.
            this.hints = new List<Hint>(hints);
        }

        _hintPeriod = hintPeriod;

        LoadHintProgress();
    }

    private void InitialiseConditions(List<byte> hintProgress)
    {
        _loaded = true;
        // The answered list itself is kept and extended, not copied.
        _hintProgress = hintProgress;

        if (_hintProgress.Count < hints.Count)
        {
            // Pads with zeros so every hint has a byte: 3 saved bytes for 5 hints appends 2
            // pending entries. A longer saved list is left as it is.
            _hintProgress.AddRange(new byte[hints.Count - _hintProgress.Count]);
        }

        // Check for the highest hint priority value
        if (hints != null)
        {
            for (int i = 0; i < hints.Count; ++i)
            {
                _highestHintPriority = Mathf.Max(_highestHintPriority, hints[i].Priority);
            }

            _timeToHint = _hintPeriod;

            // Created only after progress is stored and padded, because the checker's setup calls
            // DoesHintUse, which indexes _hintProgress. Later reloads reuse the same checker.
            if (_conditionChecker == null)
            {
                _conditionChecker = new HintSystemConditionChecker();
                root.AddComponent(_conditionChecker);
            }
        }
    }

    #endregion Setup Methods
    #region ITickable Methods

    public void Tick(float deltaTime)
    {
        if (_loaded && hintWidget != null && hints != null && hints.Count != 0 
                    && guiInputController.AreHintsAllowed())
        {
            _timeToHint -= deltaTime;

            // If DisplayHint finds nothing, the countdown stays at or below zero, so the search is
            // retried every tick until a hint qualifies.
            if (_timeToHint <= 0f)
            {
                DisplayHint();
            }
        }
    }

    #endregion ITickable Methods
    #region Multiton Server Methods

    private void SaveHintProgress()
    {
        // The whole progress list is sent each time, not just the changed byte.
        IServiceRequest request = serviceFactory.Create<ISaveHintProgressRequest, byte[]>(_hintProgress.ToArray());
        request.Execute();
    }

    private void LoadHintProgress()
    {
        IServiceRequest request = serviceFactory.Create<ILoadHintProgressRequest>()
                                                .SetAnswer(new ServiceAnswer<List<byte>>(InitialiseConditions));
        request.Execute();
    }

    #endregion Multiton Server Methods
    #region Instance Methods

    private void DisplayHint()
    {
        int priority = 0;
        bool found = false;
        // Passes run from priority 0 upward and stop at the first one that finds a hint, so lower
        // values win. With eligible hints of priority 2 and 0, pass 0 already picks the priority-0
        // hint.
        while (!found && priority <= _highestHintPriority)
        {
            found = FindHintWithPrioirty(priority++);
        }

        if (found)
        {
            hintWidget.ShowHint(hints[_hintIndex]);
            _conditionChecker.ShowingHint(_hintIndex);

            // The next attempt waits the normal period plus the time the hint stays on screen.
            _timeToHint = _hintPeriod + hintWidget.HintDuration;
            hints[_hintIndex].TimeLastDisplayed = TimeC.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Scans each hint once, starting after the last chosen index and wrapping: with 4 hints and
    /// _hintIndex 2 it checks 3, 0, 1, 2. On success _hintIndex is left on the found hint for
    /// DisplayHint to show.
    /// </summary>
    private bool FindHintWithPrioirty(int priority)
    {
        int hintCount = hints.Count;

        for (int i = 0; i < hintCount; ++i)
        {
            _hintIndex++;

            if (_hintIndex >= hintCount)
            {
                _hintIndex = 0;
            }

            try
            {

                if (hints[_hintIndex].IsActive &&
                    hints[_hintIndex].Priority <= priority &&
                    IsCorrectMode(_hintIndex))
                {
                    // A finished hint is skipped unless it never disables. A negative
                    // IndividualReshowTime means no cooldown.
                    if (_hintProgress[_hintIndex] == 0 || hints[_hintIndex].NeverDisable)
                    {
                        if (hints[_hintIndex].IndividualReshowTime < 0f)
                        {
                            return true;
                        }

                        float timeDifference = TimeC.timeSinceLevelLoad - hints[_hintIndex].TimeLastDisplayed;

                        // Otherwise the time since TimeLastDisplayed was stamped must exceed the
                        // hint's reshow time.
                        if (timeDifference > hints[_hintIndex].IndividualReshowTime)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // A failed lookup is logged and the scan moves on to the next index.
                Utility.Console.Log("Could not reference index: " + _hintIndex.ToString());
            }
        }

        return false;
    }

    /// <summary>
    /// True when at least one hint of the type is still pending or never disables; the checker uses
    /// this to decide which events to subscribe to.
    /// </summary>
    public bool DoesHintUse(HintType hintType)
    {
        for(int i = 0; i < hints.Count; ++i)
        {
            if(hints[i].IsOfType(hintType))
            {
                if( _hintProgress[i] == 0 || hints[i].NeverDisable)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void ConditionCompleted(HintType hintType)
    {
        int hintCount = hints.Count;

        for (int i = 0; i < hintCount; ++i)
        {
            // Each hint index receives the condition in turn.
            ConditionCompleted(hintType, i);
        }
    }

    public void ConditionCompleted(HintType hintType, int hintIndex)
    {

        // Finished hints ignore further conditions unless they never disable.
        if (_hintProgress[hintIndex] != 0 && !hints[hintIndex].NeverDisable)
        {
            return;
        }

        if (hints[hintIndex].DisplayAfterEvent == hintType)
        {               
            // An inactive hint is always activated. An active one is re-triggered only when its
            // non-negative initial wait is shorter than the current countdown.
            if (!hints[hintIndex].IsActive ||
                (hints[hintIndex].InitialWaitAfterBecomingAvailable >= 0f && hints[hintIndex].InitialWaitAfterBecomingAvailable < _timeToHint))
            {
                hints[hintIndex].IsActive = true;

                if (IsCorrectMode(hintIndex) && hints[hintIndex].InitialWaitAfterBecomingAvailable >= 0f)
                {
                    // The countdown is replaced, not compared again: an inactive hint with a wait
                    // of 30 while 5 remain pushes the next display out to 30, whereas an already
                    // active hint can only shorten it.
                    _timeToHint = hints[hintIndex].InitialWaitAfterBecomingAvailable;
                }
            }
        }

        // A hint activated just above can fall through here, so one event may both activate and
        // complete the same hint.
        if (hintType == HintType.None || !hints[hintIndex].IsActive || !IsCorrectMode(hintIndex))
        {
            return;
        }

        // DisplayUntilEvent takes precedence; PauseAfterEvent is checked only when it does not
        // match.
        if (hints[hintIndex].DisplayUntilEvent == hintType)
        {
            // Hides the widget only when this hint is the last one chosen and it asks to be hidden
            // on completion.
            if (_hintIndex == hintIndex && hints[hintIndex].HideImmediatleyAfterCompleted)
            {
                hintWidget.HideHint();
            }

            if (!hints[hintIndex].NeverDisable)
            {
                // Marks the hint finished and saves at once; NeverDisable hints stay reportable
                // forever.
                _hintProgress[hintIndex] = 1;
                SaveHintProgress();
            }
        }
        else if (hints[hintIndex].PauseAfterEvent == hintType)
        {
            if (_hintIndex == hintIndex && hints[hintIndex].HideImmediatleyAfterCompleted)
            {
                hintWidget.HideHint();
            }

            // Paused hints stay pending and can be reactivated by their DisplayAfterEvent.
            hints[hintIndex].IsActive = false;
        }
    }

    /// <summary>
    /// False while any pending or never-disabling hint could still react to the type: an inactive
    /// one of that type, an active one it would end, or a pausable one it would reactivate. The
    /// checker unsubscribes only when this returns true.
    /// </summary>
    public bool HintIsFinished(HintType hintType)
    {
        for(int i = 0; i < hints.Count; ++i)
        {
            if (_hintProgress[i] == 0 || hints[i].NeverDisable)
            {
                // hint is not finished
                if (!hints[i].IsActive)
                {
                    // If may get activated by hintType then hint is not over
                    if (hints[i].IsOfType(hintType))
                    {
                        return false;
                    }
                }
                else
                {
                    // If can be closed by hintType then not over
                    if (hints[i].DisplayUntilEvent == hintType)
                    {
                        return false;
                    }
                    else if (hints[i].PauseAfterEvent != HintType.None && hints[i].DisplayAfterEvent == hintType)
                    {
                        return false;
                    }

                }
            }
        }

        return true;
    }

    private bool IsCorrectMode(int hintIndex)
    {
        // Replay and damage-simulator states show no hints at all.
        if(WorldSwitching.GetGameState() == GameState.SimulationReplay)
        {
            return false;
        }
        else if(WorldSwitching.GetGameState() == GameState.DamageSimulator)
        {
            return false;
        }

        Hint hint = hints[hintIndex];

        if (_isWorkshop)
        {
            return hint.ShowInDropship;
        }
        else if (WorldSwitching.IsMultiplayer())
        {
            // In multiplayer with spotting off, hints that pause on SpotEnemyDisabled are
            // suppressed.
            if (!LobbyClientUnity.spottingEnabled && hint.PauseAfterEvent == HintType.SpotEnemyDisabled)
            {
                return false;
            }

            return hint.ShowInMultiplayer;
        }

        return hint.ShowInSingleplayer;
    }

    public void OnOpenGUIScreen()
    {
        // Hides a showing hint when a screen change disallows hints; the countdown is left as it
        // is.
        if (!guiInputController.AreHintsAllowed() && hintWidget != null && hintWidget.ShowingHint)
        {
            hintWidget.HideHint();
        }
    }

    public void AttemptEnterSimWithNoChair()
    {
        // Forwards ActivateWithNoPilotSeat to every hint.
        ConditionCompleted(HintType.ActivateWithNoPilotSeat);
    }

    #endregion Instance Methods
}
