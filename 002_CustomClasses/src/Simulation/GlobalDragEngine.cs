/*
 * Applies a speed-dependent drag force to one active rigidbody of the local player on each physics
 * tick, using tuning values fetched once from a service. The constructor sends the request, and
 * PhysicsTick does nothing until a successful answer has gone through InitialiseDrag. Rigidbodies
 * arrive through Add and Remove as LocalPlayerRigidbody components. Each tick picks an active body
 * and measures an adjusted velocity. Above the start speed it computes a force from the curve,
 * caps it by mass, scales it by blink recency and the player's drag modifier, and pushes against
 * the motion. The alignment rectifier callbacks pause the whole tick.
 */
using System;
using System.Collections.Generic;
using Svelto.ServiceLayer;
using UnityEngine;
using Framework.ES;
using Framework.Tick;

namespace Simulation
{
    //responsible for drag - this should be a synchronised aspect
    sealed class GlobalDragEngine : IEngine, IPhysicallyTickable, IAlignmentRectifierPausable, IComponent
    {
        public GlobalDragEngine(IServiceRequestFactory serviceFactory, ARBlinkData blinkData, PlayerModifierContainer modifierContainer, PlayerTeamsContainer teamsContainer)
        {
            _blinkData = blinkData;
            _modifierContainer = modifierContainer;
            _teamsContainer = teamsContainer;

            // The answer arrives through OnServiceSuccess or OnServiceFail; until success,
            // _initialised stays false and no drag is applied.
            ILoadRobotDragDataRequest onlineRequest = serviceFactory.Create<ILoadRobotDragDataRequest>();
            onlineRequest.SetAnswer(new ServiceAnswer<RobotDragData>(OnServiceSuccess, OnServiceFail));
            onlineRequest.Execute();
        }

        public Type[] AcceptedComponents()
        {
            return new Type[] { typeof(LocalPlayerRigidbody) };
        }

        void OnServiceSuccess(RobotDragData dragData)
        {
            InitialiseDrag(dragData.dragStartSpeed, dragData.dragCurveSpan, dragData.dragCurveForce, dragData.dragCurve);
        }

        void OnServiceFail(ServiceBehaviour behaviour)
        {
            ErrorWindow.ShowErrorWindow(new GenericErrorData(behaviour.errorTitle,
                                                                behaviour.errorBody,
                                                                "Retry",
                                                                behaviour.MainBehaviour));
        }

        void InitialiseDrag(float startSpeed, float span, float dragForce, AnimationCurve dragCurve)
        {
            _dragStartSpeed = startSpeed;
            _dragCurveSpan = span;
            _dragCurveForce = dragForce;
            _dragCurve = dragCurve;

            // The reciprocal and the squared start speed are stored so the tick can multiply
            // instead of divide and can compare squared speeds; for example, a start speed of 20
            // gives 400.
            _invDragCurveSpan = 1f / _dragCurveSpan;
            _sqrDragStartSpeed = _dragStartSpeed * _dragStartSpeed;

            if (_dragCurve.keys.Length > 0)
            {
                // The incoming tangent of the last key is the slope used to extrapolate drag
                // linearly past the end of the curve; an empty curve falls back to slope 1.
                _dragCurveSlope = _dragCurve.keys[_dragCurve.keys.Length - 1].inTangent;
            }
            else
            {
                _dragCurveSlope = 1.0f;
            }

            // Only after this does PhysicsTick do any work.
            _initialised = true;
        }

        public void Add(IComponent component)
        {
            LocalPlayerRigidbody crb = component as LocalPlayerRigidbody;
            if (crb != null)
            {
                _rbs.Add(crb.rb);
            }
        }

        public void Remove(IComponent component)
        {
            LocalPlayerRigidbody crb = component as LocalPlayerRigidbody;
            if (crb != null && _rbs.Contains(crb.rb))
            {
                _rbs.Remove(crb.rb);
            }
        }

        public void PhysicsTick(float deltaTime)
        {
            if (_alignmentPause)
            {
                return;
            }
            if (!_initialised)
            {
                return;
            }

            // The search runs again only when the cached body is missing or inactive. The loop
            // does not break, so it keeps the last active body in list order.
            if (_currentRb == null || !_currentRb.gameObject.activeInHierarchy)
            {
                foreach (Rigidbody rb in _rbs)
                {
                    if (rb.gameObject.activeInHierarchy)
                    {
                        _currentRb = rb;
                    }
                }
            }

            if (_currentRb == null || !_currentRb.gameObject.activeInHierarchy) return;

            float dragModifier = _modifierContainer.GetModifierValue(_teamsContainer.localPlayerId, ModifierType.DragModifier);

            // disable drag if the local player has a negative drag modifier
            if (dragModifier < 0.0f)
                return;

            Vector3 velocity = _currentRb.velocity;
            // Falling speed is dropped, so gravity adds no drag. Otherwise the whole velocity,
            // vertical part included, counts at 90%.
            if (velocity.y < 0f)
            {
                velocity.y = 0f;
            }
            else
            {
                velocity *= 0.9f;
            }
            float sqrVel = velocity.sqrMagnitude;

            // Squared values are compared so speeds below the threshold skip the square root.
            if (sqrVel > _sqrDragStartSpeed)
            {
                float magVel = velocity.magnitude;

                Vector3 normVel = velocity.normalized;

                float vel = magVel - _dragStartSpeed;

                float drag;

                // Past the curve span, drag grows linearly: with start 20, span 10, force 10000
                // and slope 1, an adjusted speed of 35 gives vel 15, overshoot 5, savedPortion 0.5
                // and drag (1 + 0.5) × 10000 = 15000.
                if (vel > _dragCurveSpan)
                {
                    float overshoot = vel - _dragCurveSpan;
                    float savedPortion = overshoot * _invDragCurveSpan;
                    drag = (1f + (savedPortion * _dragCurveSlope)) * _dragCurveForce;
                }
                else
                {
                    // Within the span, time runs from 0 to 1; for example, vel 5 with span 10
                    // evaluates the curve at 0.5.
                    float time = vel * _invDragCurveSpan;
                    drag = _dragCurve.Evaluate(time) * _dragCurveForce;
                }

                // The force is capped at 500 times the mass, for example 5000 for a mass of 10.
                drag = Mathf.Min(drag, _currentRb.mass * 500);

                if (_blinkData != null)
                {
                    float timeSinceBlink = _blinkData.GetTimeSinceLastUse();
                    // The multiplier stays 0 until about 1.67 s after a blink, then rises linearly
                    // to full strength at about 5 s.
                    float dragMultiplier = Mathf.Clamp01((timeSinceBlink / 3.33f) - 0.5f);
                    drag *= dragMultiplier;
                }

                // The force points against the adjusted velocity and scales with the modifier, so
                // a modifier of 0 gives no force.
                Vector3 dragVec = -normVel * drag * dragModifier;
                _currentRb.AddForce(dragVec);
                Debug.DrawRay(_currentRb.worldCenterOfMass, dragVec, Color.gray);
            }
        }

        public void AlignmentRectifierStarted()
        {
            _alignmentPause = true;
        }

        public void AlignmentRectifierEnded()
        {
            _alignmentPause = false;
        }

        private List<Rigidbody> _rbs = new List<Rigidbody>();

        AnimationCurve _dragCurve;
        float _dragCurveSlope;

        /// <summary>
        /// These are placeholders; InitialiseDrag overwrites each of them before PhysicsTick can
        /// use any.
        /// </summary>
        float _dragStartSpeed = 20f;
        float _dragCurveSpan = 10f;
        float _dragCurveForce = 10000f;

        float _invDragCurveSpan = 1f;

        float _sqrDragStartSpeed = 20f;

        bool _initialised = false;

        bool _alignmentPause = false;

        readonly ARBlinkData _blinkData;
        readonly PlayerModifierContainer _modifierContainer;
        readonly PlayerTeamsContainer _teamsContainer;

        /// <summary>
        /// The body is cached across ticks and replaced only when it becomes null or inactive.
        /// </summary>
        Rigidbody _currentRb;
    }
}
