/*
 * Combines one machine's aerofoils into shared flight values and applies them on each physics
 * step. An added or removed aerofoil, or a request from the controller, schedules one end-of-frame
 * recalculation. That recalculation works out distance shares to the centre of mass, carrying
 * mass, averaged drag limits and wing diminishing returns. Owner modifier listeners combine paired
 * speed and ceiling modifiers and send the result to every aerofoil. OnPhysicsTick raises the
 * rigidbody's angular drag with speed and passes grounding and the tick on to each aerofoil.
 */
using CustomClasses;
using Framework.ES;
using Svelto.DataStructures;
using Svelto.IoC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    sealed class PlayerAerofoilManager : IComponent, IAssignOwner, IAlignmentRectifierPausable
    {
        private const int SPEED_MODIFIER_ID = 120000;
        private const int SPEED_MODIFIER_ALT_ID = 120004;
        private const int CEILING_MODIFIER_ID = 130000;
        private const int CEILING_MODIFIER_ALT_ID = 130001;
        /// <summary>
        /// Upper cap on a drone rudder's COMRatio, which keeps its invCOMRatio at 0.005 or more
        /// before normalising.
        /// </summary>
        private const float MAX_COM_RATIO = 0.995f;
        private const float DRONE_RUDDER_PENALTY = 0.98f;

        private int _ownerId;
        private readonly FasterList<CubeAerofoil> aerofoils = new FasterList<CubeAerofoil>();
        /// <summary>
        /// Holds every aerofoil ever added; RemoveAerofoil leaves it here, so totalWings also
        /// counts wings that have been lost.
        /// </summary>
        private readonly HashSet<CubeAerofoil> totalAerofoils = new HashSet<CubeAerofoil>();
        private readonly DiminishingReturnsScalar wingReturnsScalar = new DiminishingReturnsScalar(12, 20, 1f);
        private CubeLeg[] _legs;
        private bool _calculatingValues;
        /// <summary>
        /// Holds the average of the aerofoils' numAerofoilsForMaxAngularDrag from the last
        /// recalculation, and OnPhysicsTick divides the current aerofoil count by it.
        /// </summary>
        private float _numAerofoilsForMaxAngularDrag = 1f;
        private bool _functionalsEnabled = true;

        /// <summary>
        /// Scales for wing counts above numValidItems, one entry per extra wing; counts above
        /// numItemsMinScale use the last entry.
        /// </summary>
        private static readonly float[] manualDiminishingReturnValues = new float[] { 0.975f, 0.95f, 0.925f, 0.9f, 0.875f, 0.85f, 0.825f, 0.8f };
        private bool manualDiminishingReturns = true;
        private Rigidbody _rb;
        private float _startAngularDrag;
        private float _avgAngularDragMax;
        private float _avgOptimumVel;
        private float _invAvgOptimumVel;
        private float _speedModifierValue = 1;
        private float _maxCeilingModifierValue = 1;

        [Inject] private PlayerModifierContainer modifiersContainer { get; set; }
        public float verticalCarryingMass { get; set; }

        public float horizontalCarryingMass { get; set; }

        /// <summary>
        /// While the alignment rectifier runs, every current aerofoil has its functionals disabled,
        /// and AddAerofoil gives aerofoils added in the meantime the same state.
        /// </summary>
        public void AlignmentRectifierStarted()
        {
            _functionalsEnabled = false;
            UpdateFunctionalStates();
        }

        public void AlignmentRectifierEnded()
        {
            _functionalsEnabled = true;
            UpdateFunctionalStates();
        }

        /// <summary>
        /// Speed and ceiling each listen on two modifier ids, and whichever id changes is
        /// multiplied by the current value of its pair.
        /// </summary>
        public void SetOwner(int ownerPlayerId, int machineId)
        {
            _ownerId = ownerPlayerId;

            modifiersContainer.AddListener(ownerPlayerId, SPEED_MODIFIER_ID, OnSpeedModifierChanged, false);
            modifiersContainer.AddListener(ownerPlayerId, SPEED_MODIFIER_ALT_ID, OnSpeedModifierChanged, true);

            modifiersContainer.AddListener(ownerPlayerId, CEILING_MODIFIER_ID, OnCeilingModifierChanged, false);
            modifiersContainer.AddListener(ownerPlayerId, CEILING_MODIFIER_ALT_ID, OnCeilingModifierChanged, true);
        }

        /// <summary>
        /// Example: a new value of 1.2 on one id with 0.5 on the other gives 0.6. A product below
        /// 0.01, such as 0, is raised to 0.01.
        /// </summary>
        private void OnSpeedModifierChanged(int modifierId, float value)
        {
            switch (modifierId)
            {
                case SPEED_MODIFIER_ID:
                    _speedModifierValue = value * modifiersContainer.GetModifierValue(_ownerId, SPEED_MODIFIER_ALT_ID);
                    break;
                case SPEED_MODIFIER_ALT_ID:
                    _speedModifierValue = value * modifiersContainer.GetModifierValue(_ownerId, SPEED_MODIFIER_ID);
                    break;
            }
            _speedModifierValue = Mathf.Max(0.01f, _speedModifierValue);

            foreach (CubeAerofoil aerofoil in aerofoils)
            {
                aerofoil.SetModifierValues(_speedModifierValue, _maxCeilingModifierValue);
            }
        }

        /// <summary>
        /// Works like OnSpeedModifierChanged for the ceiling pair, with the same 0.01 floor, and
        /// sends the current speed value along with it.
        /// </summary>
        private void OnCeilingModifierChanged(int modifierId, float value)
        {
            switch (modifierId)
            {
                case CEILING_MODIFIER_ID:
                    _maxCeilingModifierValue = value * modifiersContainer.GetModifierValue(_ownerId, CEILING_MODIFIER_ALT_ID);
                    break;
                case CEILING_MODIFIER_ALT_ID:
                    _maxCeilingModifierValue = value * modifiersContainer.GetModifierValue(_ownerId, CEILING_MODIFIER_ID);
                    break;
            }
            _maxCeilingModifierValue = Mathf.Max(0.01f, _maxCeilingModifierValue);

            foreach (CubeAerofoil aerofoil in aerofoils)
            {
                aerofoil.SetModifierValues(_speedModifierValue, _maxCeilingModifierValue);
            }
        }

        public void AddAerofoil(CubeAerofoil aerofoil)
        {
            if (aerofoils.Contains(aerofoil))
            {
                Utility.Console.LogError("tried to register an aerofoil multiple times");
                return;
            }

            // The first aerofoil supplies the rigidbody and the starting angular drag that every
            // later drag change builds on.
            if (_rb == null)
            {
                _rb = aerofoil.RB;
                _startAngularDrag = Mathf.Abs(_rb.angularDrag);
            }
            // Legs are looked up only once under that rigidbody; the array returned is never null,
            // so later additions do not look again.
            if (_legs == null)
            {
                _legs = _rb.GetComponentsInChildren<CubeLeg>();
            }

            aerofoils.Add(aerofoil);
            aerofoil.SetFunctionalsEnabled(_functionalsEnabled);
            // An aerofoil added later takes the current functional state and modifier values,
            // because these are only pushed out when they change.
            aerofoil.SetModifierValues(_speedModifierValue, _maxCeilingModifierValue);
            if (!totalAerofoils.Contains(aerofoil))
            {
                totalAerofoils.Add(aerofoil);
            }
            StartRecalculatingValues();
        }

        public void RemoveAerofoil(CubeAerofoil aerofoil)
        {
            aerofoils.Remove(aerofoil);
            StartRecalculatingValues();
        }

        private void UpdateFunctionalStates()
        {
            foreach (CubeAerofoil aerofoil in aerofoils)
            {
                aerofoil.SetFunctionalsEnabled(_functionalsEnabled);
            }
        }

        /// <summary>
        /// A run is scheduled only when at least one aerofoil is registered and no run is pending,
        /// so several changes in one frame lead to one recalculation.
        /// </summary>
        internal void StartRecalculatingValues()
        {
            if (aerofoils.Count > 0 && !_calculatingValues)
            {
                TaskRunner.Instance.Run(CalculateValuesAfterDelayTask());
            }
        }

        /// <summary>
        /// _calculatingValues is set before the wait and cleared at the start of
        /// CalculateAgregatedValues, after which a new change can schedule another run.
        /// </summary>
        private IEnumerator CalculateValuesAfterDelayTask()
        {
            if (!_calculatingValues)
            {
                _calculatingValues = true;
                yield return WaitCache.WaitForEndOfFrame();
                CalculateAgregatedValues();
                CalculateDiminishingReturns();
            }
        }

        /// <summary>
        /// Counts wings among the current aerofoils and among all aerofoils ever added, then clamps
        /// both scales to the range 0.5 to 1 and gives them to every current aerofoil.
        /// </summary>
        private void CalculateDiminishingReturns()
        {
            int wings = 0;
            int totalWings = 0;

            foreach (var aerofoil in aerofoils)
            {
                if (aerofoil.isWing)
                {
                    wings++;
                }
            }
            foreach (var aerofoil in totalAerofoils)
            {
                if (aerofoil.isWing)
                {
                    totalWings++;
                }
            }

            float wingMultiplier = wingReturnsScalar.CalculateDiminishingReturnsScale(wings);
            float totalWingMultiplier = wingReturnsScalar.CalculateDiminishingReturnsScale(totalWings);

            if (manualDiminishingReturns)
            {
                wingMultiplier = CalculateDiminishingReturnsScale(wings);
                totalWingMultiplier = CalculateDiminishingReturnsScale(totalWings);
            }

            foreach (var aerofoil in aerofoils)
            {
                aerofoil.SetDiminishingReturns(Mathf.Clamp(wingMultiplier, 0.5f, 1f), Mathf.Clamp(totalWingMultiplier, 0.5f, 1f));
            }
        }

        /// <summary>
        /// Example: a count at or below numValidItems gives 1. A count three above it, if not above
        /// numItemsMinScale, reads index 2, which is 0.925. Any count above numItemsMinScale gives
        /// 0.8.
        /// </summary>
        private float CalculateDiminishingReturnsScale(int count)
        {
            float returnValue = 0;
            if (count <= wingReturnsScalar.numValidItems)
            {
                returnValue = 1;
            }
            else if (count > wingReturnsScalar.numItemsMinScale)
            {
                returnValue = manualDiminishingReturnValues[manualDiminishingReturnValues.Length - 1];
            }
            else
            {
                returnValue = manualDiminishingReturnValues[count - wingReturnsScalar.numValidItems - 1];
            }
            return returnValue;
        }

        private void CalculateAgregatedValues()
        {
            _calculatingValues = false;
            float totalFlatDist = 0;
            float totalInvCOMRatios = 0;
            verticalCarryingMass = 0;
            horizontalCarryingMass = 0;
            _avgAngularDragMax = 0;
            _avgOptimumVel = 0;
            _invAvgOptimumVel = 0;
            _numAerofoilsForMaxAngularDrag = 0;

            int wings = 0;
            int rudders = 0;

            aerofoils.ForEach(aerofoil =>
            {
                totalFlatDist += aerofoil.FlatDistanceToCOM();
                if (aerofoil.isWing)
                {
                    wings++;
                }
                else
                {
                    rudders++;
                }
                _avgAngularDragMax += aerofoil.angularDragMax;
                _avgOptimumVel += aerofoil.optimumVelocity;
                _numAerofoilsForMaxAngularDrag += aerofoil.numAerofoilsForMaxAngularDrag;
            });

            float invTotalFlatdist = 1 / totalFlatDist;
            aerofoils.ForEach(aerofoil =>
            {
                // COMRatio is this aerofoil's share of the summed flat distance to the centre of
                // mass, and its inverse gives the larger part to nearer aerofoils.
                aerofoil.COMRatio = aerofoil.FlatDistanceToCOM() * invTotalFlatdist;

                if(aerofoil.isDroneRudder && aerofoil.COMRatio > MAX_COM_RATIO)
                {
                    aerofoil.COMRatio = MAX_COM_RATIO;
                }

                aerofoil.invCOMRatio = 1 - aerofoil.COMRatio;
                totalInvCOMRatios += aerofoil.invCOMRatio;

                float diminishingReturnsModifier = 1;

                if(aerofoil.isDroneRudder)
                {
                    diminishingReturnsModifier = DRONE_RUDDER_PENALTY;
                }

                // Wings add to the vertical carrying mass and every other aerofoil adds to the
                // horizontal. Each is scaled by its own diminishing returns for the count of its
                // kind, and drone rudders also by the penalty.
                if (aerofoil.isWing)
                {
                    verticalCarryingMass += aerofoil.maxCarryingMass * aerofoil.verticalDiminishingReturns.CalculateDiminishingReturnsScale(wings) * diminishingReturnsModifier;
                }
                else
                {
                    horizontalCarryingMass += aerofoil.maxCarryingMass * aerofoil.horizontalCarryingMassScale * aerofoil.horizontalDiminishingReturns.CalculateDiminishingReturnsScale(rudders) * diminishingReturnsModifier;
                }
            });

            float invComRatio;

            // A single aerofoil that is not a drone rudder has COMRatio 1 and invCOMRatio 0, so
            // the sum is 0 and a factor of 1 is used instead.
            if (totalInvCOMRatios == 0)
            {
                invComRatio = 1f;
            }
            else
            {
                invComRatio = 1f / totalInvCOMRatios;
            }
            // Normalises the inverse shares to sum to 1. Example: distances 1, 1 and 2 give shares
            // 0.25, 0.25 and 0.5, inverses 0.75, 0.75 and 0.5, and final values 0.375, 0.375 and
            // 0.25. Drone rudders are then clamped to a range that depends on whether the machine
            // is wheeled.
            aerofoils.ForEach(aerofoil =>
            {
                aerofoil.invCOMRatio = aerofoil.invCOMRatio * invComRatio;

                if(aerofoil.isDroneRudder)
                {
                    if(aerofoil.machineIsWheeled)
                    {
                        aerofoil.invCOMRatio = Mathf.Clamp(aerofoil.invCOMRatio, 0.075f, 0.1f);
                    }
                    else 
                    {
                        aerofoil.invCOMRatio = Mathf.Clamp(aerofoil.invCOMRatio, 0.0225f, 0.035f);
                    }
                }
            });

            // calculate average velocities and drags
            if (aerofoils.Count > 0)
            {
                // The averages use the aerofoil count at this recalculation, and OnPhysicsTick
                // multiplies the stored inverse by the clamped speed.
                _avgAngularDragMax /= aerofoils.Count;
                _avgOptimumVel /= aerofoils.Count;
                _invAvgOptimumVel = 1 / _avgOptimumVel;
                _numAerofoilsForMaxAngularDrag /= aerofoils.Count;
            }
        }

        internal void OnPhysicsTick(float deltaTime)
        {
            if (_rb != null)
            {
                // Counts as grounded when any leg active in the hierarchy reports legGrounded;
                // with no legs it stays false.
                bool isGrounded = false;
                if (_legs != null && _legs.Length > 0)
                {
                    foreach (CubeLeg leg in _legs)
                    {
                        if (leg.legData.legGrounded && leg.gameObject.activeInHierarchy)
                        {
                            isGrounded = true;
                            break;
                        }
                    }
                }
                // The fraction of aerofoils still present, measured against the averaged count
                // needed for full drag and capped at 1. The extra drag above the starting value is
                // never negative.
                float percentageAerofoilsActive = _numAerofoilsForMaxAngularDrag > 0 ? Mathf.Clamp01(aerofoils.Count / _numAerofoilsForMaxAngularDrag) : 0f;
                float angularDragChange = (Mathf.Max(_avgAngularDragMax, _startAngularDrag) - _startAngularDrag) * percentageAerofoilsActive;

                // Example: a start drag of 1, an averaged max of 5, every aerofoil present, an
                // optimum of 40 and a speed of 20 give 1 + 20/40 × 4 = 3. At 40 or faster the drag
                // reaches 5.
                _rb.angularDrag = _startAngularDrag + _invAvgOptimumVel * Mathf.Min(_rb.velocity.magnitude, _avgOptimumVel) * angularDragChange;
                aerofoils.ForEach(aerofoil =>
                {
                    aerofoil.SetRobotGrounded(isGrounded);
                    aerofoil.OnPhysicsTick(deltaTime);
                });
            }
        }
    }
}
