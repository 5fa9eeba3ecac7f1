/*
 * Plasma cannon player manager with zoom disabled, a fixed refire period and overclocker level-ups
 * ignored; everything else comes from the base manager.
 */
using UnityEngine;
using CustomClasses.ReplaySystem;
using Simulation;
using CustomClasses;

namespace Simulation
{
    class PlasmaCannonWeaponManagerPlayerAprilFools : PlasmaCannonWeaponManagerPlayer
    {
        public PlasmaCannonWeaponManagerPlayerAprilFools(CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher, PlayerTeamsContainer teamsContainer, PlayerModifierContainer modifierContainer, 
            IReplayRecorder replayRecorder, IReplayPlayer replayPlayer, bool isMegabot)
            : base (switchDispatcher, teamsContainer, modifierContainer, replayRecorder, replayPlayer, isMegabot)
        {
        }

        public override bool allowZoom { get { return false; } }

        /// <summary>
        /// weaponCount is ignored: the period is 12 scaled by the reload modifier, so a modifier of
        /// 0.5 gives 6.
        /// </summary>
        protected override float GetRefirePeriod(int weaponCount)
        {
            return 12f * _reloadTimeModifier;
        }

        public override void LevelUp(OverclockerLevelData levelData)
        {
        }
    }
}
