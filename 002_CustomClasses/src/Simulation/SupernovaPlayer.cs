/*
 * Plays the end-of-match base explosion for the losing team and takes normal control away from the
 * player. PlaySupernova stops the losing base's audio and builds the effect from a loaded
 * resource. It moves the effect's cube and collider objects to the props layer, places it at the
 * losing base's seat with team colors, and hides the real base after detaching its reactors. It
 * then starts the effect with the callback and swaps the main camera for the effect camera.
 * LateTick keeps input disabled every frame once the flag is set.
 */
using System;
using Framework.Tick;
using log4net;
using Svelto.IoC;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Simulation
{
    internal sealed class SupernovaPlayer : ILateTickable
    {
        [Inject(UserRegistrationForInjection = true)]
        internal IGameObjectFactory gameObjectFactory { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal DrivingSeatsContainer drivingSeatsContainer { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal GUIInputController guiInputController { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal InputController inputController { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal MinimapPresenter minimapPresenter { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal CameraHelper camHelper { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        internal TeamBaseDestructionAudioTrigger baseAudio { private get; set; }

        private bool _disableInput;

        public void PlaySupernova(int winningTeam,Action onComplete)
        {
            // Team ids are treated as 0 and 1; any winner other than 0 makes team 0 the loser.
            var losingTeam = winningTeam == 0 ? 1 : 0; 
			
            baseAudio.StopAllAudio(losingTeam);

            var supernova = Resources.Load("Supernova") as GameObject;

            var effectPrefab = gameObjectFactory.Build(supernova);

            var effect = effectPrefab.GetComponent<SupernovaEffect>();

            SetLayerToProps(effectPrefab.transform);
            var baseDrivingSeat = drivingSeatsContainer.GetDrivingSeat(TargetType.TeamBase, losingTeam, 0);
            // The effect is placed at the losing base's first driving seat, shifted by the
            // effect's own offset and matching the seat's rotation.
            effectPrefab.transform.position = baseDrivingSeat.position + effect.offsetFromBase;
            effectPrefab.transform.rotation = baseDrivingSeat.rotation;

            // The first argument is true when the losing team is not the local player's team.
            TeamColourUtility.SetRobotTeamColors(!playerTeamsContainer.IsMyTeam(losingTeam), effect.baseRoot,
                                                 losingTeam, false, true, false);
            TeamColourUtility.SetRobotTeamColors(!playerTeamsContainer.IsMyTeam(losingTeam), effect.baseDestroyed,
                                                 losingTeam, false, true, false);

            SetOriginalTeamBaseInactive(baseDrivingSeat);
            effect.StartEffect(winningTeam, onComplete);
            var maincam = camHelper.GetMainCamera();

            // The main camera is turned off, so the effect camera is given an AudioListener to
            // keep sound playing.
            maincam.gameObject.SetActive(false);

            effect.effectCam.gameObject.AddComponent<AudioListener>();
            guiInputController.SetShortCutMode(ShortCutMode.OnlyEsc);
            // Set here and never cleared in this class, so input stays off from now on.
            _disableInput = true;
            inputController.Enabled = !_disableInput;
            HUDEngine.AddObstructor();

            minimapPresenter.EnableMinimap(false);
        }

        /// <summary>
        /// Reactors are unparented before the board is deactivated, so they stay active and show
        /// their explosion.
        /// </summary>
        private static void SetOriginalTeamBaseInactive(Transform baseDrivingSeat)
        {
            var base_board = GameUtility.GetMachineBoard(baseDrivingSeat);

            foreach (var reactor in base_board.GetComponentsInChildren<FusionShieldController>())
            {
                reactor.SetReactorExploded();
                reactor.transform.SetParent(null);
                reactor.SetAnimSpeedMult(1.25f);
                reactor.EnableShield(false);
            }

            base_board.SetActive(false);
        }

        #region set_visual_layer

        /// <summary>
        /// Only objects on the cube layer are moved by the first pass, but the second pass moves
        /// every object that carries a collider to props, whatever its layer.
        /// </summary>
        private void SetLayerToProps(Transform root)
        {
            var transforms = root.GetComponentsInChildren<Transform>();
            foreach (var trans in transforms)
            {
                if (trans.gameObject.layer == GameLayers.MCUBES)
                    trans.gameObject.layer = GameLayers.PROPS;
            }

            var colliders = root.GetComponentsInChildren<Collider>();
            foreach (var col in colliders)
            {
                col.gameObject.layer = GameLayers.PROPS;
            }
        }

        #endregion

        /// <summary>
        /// Reapplies the disabled state on each late tick, so input stays off even if other code
        /// turns it back on.
        /// </summary>
        public void LateTick(float deltaSec)
        {
            if (_disableInput)
            {
                inputController.Enabled = false;
            }
        }
    }
}
