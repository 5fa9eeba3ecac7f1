using System.Collections.Generic;
using CustomClasses;
using Framework.Tick;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Runs the thrusters of one robot: ticks them, passes the owner's speed and ceiling modifiers
    /// on to each, and switches them off while the alignment rectifier works.
    /// </summary>
    internal sealed class ThrusterManager : IAssignOwner, IAlignmentRectifierPausable
    {
        const int SPEED_MODIFIER_ID = 120000;
        const int SPEED_MODIFIER_ALT_ID = 120001;
        const int CEILING_MODIFIER_ID = 130000;
        const int CEILING_MODIFIER_ALT_ID = 130002;

        readonly List<CubeJet> _jets = new List<CubeJet>();
        PlayerModifierContainer _modifierContainer;
        int _ownerId;

        public void InitialiseMachineThrusters(GameObject machineRoot, PlayerModifierContainer modifierContainer, ITicker ticker, CubeJet[] jets)
        {
            _modifierContainer = modifierContainer;
            _jets.AddRange(jets);
            for (int i = 0; i < _jets.Count; i++)
            {
                ticker.Add(_jets[i]);
                ticker.AddPhysical(_jets[i]);
            }
        }

        public void SetOwner(int ownerPlayerId, int machineId)
        {
            _ownerId = ownerPlayerId;
            _modifierContainer.AddListener(ownerPlayerId, SPEED_MODIFIER_ID, OnModifierChanged, false);
            _modifierContainer.AddListener(ownerPlayerId, SPEED_MODIFIER_ALT_ID, OnModifierChanged, false);
            _modifierContainer.AddListener(ownerPlayerId, CEILING_MODIFIER_ID, OnModifierChanged, false);
            _modifierContainer.AddListener(ownerPlayerId, CEILING_MODIFIER_ALT_ID, OnModifierChanged, false);
        }

        public void AlignmentRectifierStarted()
        {
            for (int i = 0; i < _jets.Count; i++)
                _jets[i].SetFunctionalsEnabled(false);
        }

        public void AlignmentRectifierEnded()
        {
            for (int i = 0; i < _jets.Count; i++)
                _jets[i].SetFunctionalsEnabled(true);
        }

        /// <summary>
        /// Each pair of ids combines by multiplication.
        /// </summary>
        void OnModifierChanged(int modifierId, float value)
        {
            float speed = _modifierContainer.GetModifierValue(_ownerId, SPEED_MODIFIER_ID) * _modifierContainer.GetModifierValue(_ownerId, SPEED_MODIFIER_ALT_ID);
            float ceiling = _modifierContainer.GetModifierValue(_ownerId, CEILING_MODIFIER_ID) * _modifierContainer.GetModifierValue(_ownerId, CEILING_MODIFIER_ALT_ID);
            for (int i = 0; i < _jets.Count; i++)
            {
                _jets[i].speedModifierValue = speed;
                _jets[i].maxCeilingModifierValue = ceiling;
            }
        }
    }
}
