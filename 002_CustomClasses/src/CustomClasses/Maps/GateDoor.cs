/*
 * Slides a kinematic Rigidbody between its scene position (open) and a local offset (closed),
 * reporting each transition to DoorEventRelay components in its children. SetState is the single
 * place transitions happen: the moving states register the door for late ticks and fire start
 * events, while Open and Closed snap the position, unregister, and fire finish events. LateTick
 * turns network time elapsed since _stateStartTime into a 0 to 1 fraction and, once that passes 1,
 * switches to the matching resting state. The public setters act only in singleplayer.
 */
using Framework.Tick;
using Simulation;
using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// Script on the roadblock that can be moved
    /// </summary>
    class GateDoor : MonoBehaviour, ILateTickable
    {
        /// <summary>
        /// Local offset from the door's own transform; it is converted to world space once in
        /// Awake, so later edits have no effect.
        /// </summary>
        public Vector3 closedPosition = Vector3.down * 2;
        public float openingTime = 2;
        public float closingTime = 1.5f;
        public DoorState startingState;

        public float editorVisualisationOffset = 0;

        /// <summary>
        /// NONE differs from every real state, so the first SetState in Awake always runs its
        /// transition.
        /// </summary>
        private DoorState _state = DoorState.NONE;
        private float _stateStartTime;
        /// <summary>
        /// Written on every position change: 0 means fully closed, 1 fully open.
        /// </summary>
        private float _openProgress;

        private DoorEventRelay[] _relays;

        private Rigidbody _rb;
        private Vector3 _openPosition;
        private Vector3 _closedPosition;

        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            if (_rb == null)
            {
                _rb = gameObject.AddComponent<Rigidbody>();
            }
            _rb.isKinematic = true;
            _rb.interpolation = RigidbodyInterpolation.Interpolate;

            _relays = GetComponentsInChildren<DoorEventRelay>();

            // The open position is wherever the door stands at Awake, so it must be authored in
            // its open pose.
            _openPosition = transform.position;
            _closedPosition = transform.TransformPoint(closedPosition);

            SetState(startingState, NetworkTime.FloatTime);
        }

        public void LateTick(float deltaSec)
        {
            // Clamped to zero when the lerped time is earlier than the recorded start, so the door
            // never moves backward.
            float progress = Mathf.Max(0, NetworkTime.FloatTimeLerped - _stateStartTime);
            switch (_state)
            {
                case DoorState.Opening:
                    float opening = Mathf.Max(0, progress / openingTime);
                    // With openingTime 2, one second in gives 0.5 and the door sits halfway; past
                    // 1 it snaps open and stops ticking.
                    if (opening > 1)
                        SetState(DoorState.Open, NetworkTime.FloatTime);
                    else
                        SetDoorPosition(opening);
                    break;
                case DoorState.Closing:
                    float closing = Mathf.Max(0, progress / closingTime);
                    if (closing > 1)
                        SetState(DoorState.Closed, NetworkTime.FloatTime);
                    else
                        SetDoorPosition(1 - closing);
                    break;
            }

        }

        private void SetState(DoorState state, float stateChangeTime)
        {
            // Read before _stateStartTime is overwritten, so this is how long the previous state
            // had been running.
            float progress = Mathf.Max(0, NetworkTime.FloatTimeLerped - _stateStartTime);
            if (_state != state)
            {
                DoorState oldState = _state;
                _state = state;
                switch (_state)
                {
                    case DoorState.Closed:
                        SetDoorPosition(0);
                        // Resting states stop the late tick; only the moving states below
                        // re-register it.
                        TickBehaviour.Instance.RemoveLate(this);
                        ForEachRelay((x) =>
                        {
                            x.OnFinishClosing.Invoke();
                            x.OnFinishMoving.Invoke();
                        });
                        break;

                    case DoorState.Open:
                        SetDoorPosition(1);
                        TickBehaviour.Instance.RemoveLate(this);
                        ForEachRelay((x) =>
                        {
                            x.OnFinishOpening.Invoke();
                            x.OnFinishMoving.Invoke();
                        });
                        break;

                    case DoorState.Closing:
                        TickBehaviour.Instance.AddLate(this);
                        ForEachRelay((x) =>
                        {
                            x.OnStartClosing.Invoke();
                            x.OnStartMoving.Invoke();
                        });
                        // Reversing mid-motion also reports the interrupted opening as finished.
                        if (oldState == DoorState.Opening) // reverse the process
                        {
                            ForEachRelay((x) => { x.OnFinishOpening.Invoke(); });
                            if (progress < openingTime)
                            {
                                var remainingProgress = 1 - (progress / openingTime);
                                // Backdates the start so the door continues from where it is.
                                // Example: openingTime 2, closingTime 1.5, reversed after 0.5 s,
                                // so the door is 0.25 open; remaining 0.75 shifts the start back
                                // 1.125 s, and closing then computes 1.125 / 1.5 = 0.75, so the
                                // position is 1 - 0.75 = 0.25.
                                stateChangeTime -= closingTime * remainingProgress;
                            }
                        }
                        break;

                    case DoorState.Opening:
                        TickBehaviour.Instance.AddLate(this);
                        ForEachRelay((x) =>
                        {
                            x.OnStartOpening.Invoke();
                            x.OnStartMoving.Invoke();
                        });
                        if (oldState == DoorState.Closing) // reverse the process
                        {
                            ForEachRelay((x) => { x.OnFinishClosing.Invoke(); });
                            if (progress < closingTime)
                            {
                                var remainingProgress = 1 - (progress / closingTime);
                                // Mirror of the closing case: the start is backdated by
                                // openingTime times the closing fraction still left, keeping the
                                // position continuous.
                                stateChangeTime -= openingTime * remainingProgress;
                            }
                        }
                        break;
                }
                // Stored for every state change, including the resting states.
                _stateStartTime = stateChangeTime;
            }
        }

        private void SetDoorPosition(float openProgress)
        {
            _openProgress = openProgress;
            // Sets the body position directly rather than through MovePosition.
            _rb.position = Vector3.Lerp(_closedPosition, _openPosition, openProgress);
        }

        private void ForEachRelay(System.Action<DoorEventRelay> action)
        {
            for (int i = 0; i < _relays.Length; i++)
            {
                DoorEventRelay relay = _relays[i];
                // Each relay runs in its own try block, so one failing or destroyed listener does
                // not stop the rest from being notified.
                try
                {
                    if (relay == null)
                    {
                        continue;
                    }
                    action(relay);
                }
                catch (System.Exception e)
                {
                    Utility.Console.LogError(e);
                }
            }
        }

        /// <summary>
        /// Call this to disable the Gate
        /// </summary>
        public void Singleplayer_StartOpening()
        {
            // Outside singleplayer this call does nothing.
            if (WorldSwitching.IsSingleplayer())
            {
                SetState(DoorState.Opening, NetworkTime.FloatTime);
            }
        }

        /// <summary>
        /// Call this to reenable the Gate
        /// </summary>
        public void Singleplayer_StartClosing()
        {
            if (WorldSwitching.IsSingleplayer())
            {
                SetState(DoorState.Closing, NetworkTime.FloatTime);
            }
        }

        /// <summary>
        /// Set the door state
        /// </summary>
        /// <param name="state"></param>
        public void SetDoorState(DoorState state)
        {
            // Any DoorState is accepted; repeating the current state does nothing because SetState
            // ignores it.
            if (WorldSwitching.IsSingleplayer())
            {
                SetState(state, NetworkTime.FloatTime);
            }
        }
    }
}
