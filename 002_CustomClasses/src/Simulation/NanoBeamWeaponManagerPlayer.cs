/*
 * Player-side nano beam manager that adds smart aim and pause conditions to the base manager.
 * Every fourth fixed frame, if the player has smart aim on, it checks whether another ally who can
 * be healed is within the first beam's projectile range plus half a unit. If so, it treats the
 * second fire button as pressed, which the base turns into auto-aimed shots. Firing is blocked
 * while respawning or while the alignment rectifier runs. Reload toggles the smart aim setting and
 * saves it.
 */
using UnityEngine;

namespace Simulation
{
    internal sealed class NanoBeamWeaponManagerPlayer : NanoBeamWeaponManager, Framework.ES.IComponent, IAlignmentRectifierPausable, INotifiableOnRespawn
    {
        const int AUTO_NANO_CHECK_INTERVAL = 4; 
        
        public static readonly string NanoSmartAimSettingsKey = "NanoSmartAimEnabled";
        
        public static bool SmartAimEnabledByPlayer = true; //set by local player through PersistentSettings
        
        bool _isRespawning;
        PlayerTeamsContainer teamsContainer;
        RigidbodyDataContainer rigidbodyContainer;
        CubeHealingPropagator healingPropagator;
        bool _smartAimTriggered;
        
        public NanoBeamWeaponManagerPlayer(PlayerTeamsContainer teamsContainer, RigidbodyDataContainer rigidbodyContainer, CubeHealingPropagator healingPropagator)
        {
            this.teamsContainer = teamsContainer;
            this.rigidbodyContainer = rigidbodyContainer;
            this.healingPropagator = healingPropagator;

            // Reads the saved choice, defaulting to true, into a static field that every instance
            // shares.
            SmartAimEnabledByPlayer = PersistentSettings.GetBool(NanoSmartAimSettingsKey, true);
        }

        public bool alignmentRecifierPaused {
            get;
            private set;
        }

        public override void Reload()
        {
            SmartAimEnabledByPlayer = !SmartAimEnabledByPlayer;
            PersistentSettings.SetBool(NanoSmartAimSettingsKey, SmartAimEnabledByPlayer);
        }

        protected override bool Fire2Pressed ()
        {
            return base.Fire2Pressed() || _smartAimTriggered;
        }
        
        public override void FixedTick(GameObject gameObject)
        {
            if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
                return;

            // The base is still ticked so that CanFire returns false and held buttons move to Last
            // and then NotFiring.
            if (_weapons.Count == 0 || _isRespawning || alignmentRecifierPaused)
            {
                //tick in the base just to update button states
                base.FixedTick(gameObject);
                return;
            }

            if (SmartAimEnabledByPlayer == false)
            {
                _smartAimTriggered = false;
            }
            //mod after ticking the AlignmentRectifier, else the duration would have to be modified depending on whether the rectifier is running or not
            else if ((TimeC.fixedFramesSinceSceneStart % AUTO_NANO_CHECK_INTERVAL) == 0)
            {
                // Example: a projectile range of 10 gives a limit of 10.5 between the two centres
                // of mass.
                float range = _weapons[0].weaponStats.ProjectileRange + .5f;
                _smartAimTriggered = false;
                    
                var allies = teamsContainer.GetPlayersOnAllyTeam(TargetType.Player);

                var myRigidbody = rigidbodyContainer.GetRigidBodyData(TargetType.Player, teamsContainer.localPlayerId);
                foreach (var allyId in allies)
                {
                    // The local player is skipped so that it cannot trigger smart aim on itself.
                    if (allyId != teamsContainer.localPlayerId)
                    {
                        var allyRigidbody = rigidbodyContainer.GetRigidBodyData(TargetType.Player, allyId);
                        if (healingPropagator.PlayerCanBeHealed(TargetType.Player, allyId) && Vector3.Distance(allyRigidbody.worldCenterOfMass, myRigidbody.worldCenterOfMass) <= range)
                        {
                            _smartAimTriggered = true;
                            // One qualifying ally is enough, so the search stops at the first
                            // match.
                            break;
                        }
                    }
                }
            }
                
            base.FixedTick(gameObject);
        }
        
        public override bool CanFire(InternalBaseWeapon checkWeapon)
        {
            // Adds the rectifier and respawn pauses to the base check, which only requires network
            // time to be running.
            return base.CanFire(checkWeapon) && !alignmentRecifierPaused && !_isRespawning;
        }

        public void AlignmentRectifierStarted()
        {
            alignmentRecifierPaused = true;
        }

        public void AlignmentRectifierEnded()
        {
            alignmentRecifierPaused = false;
        }

        public void RespawnActive(bool active)
        {
            _isRespawning = active;
        }
    }
}
