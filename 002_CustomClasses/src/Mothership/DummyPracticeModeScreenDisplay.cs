/*
 * Starts practice mode from a screen entry. Show first checks that the robot is valid for battle.
 * If it is, Show displays a loading dialog, speeds up any running auto-repair, then runs a local
 * config request and the command that switches to the single-player planet. If the robot is
 * invalid, Show returns NotShowedSlim and nothing is displayed. The dialog is built once and kept
 * in loadingScreen, so later calls reuse it.
 */
using UnityEngine;
using Framework.ES;
using Services.Local;
using Svelto.IoC;
using Svelto.ServiceLayer;
using Svelto.Command;
using Svelto.Tasks;

namespace Mothership
{
    internal sealed class DummyPracticeModeScreenDisplay : IComponent, IGUIDisplay
    {
        [Inject(true)]
        public WorldSwitching worldSwitching { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        [Inject(true)]
        public GUIInputController guiInputController { private get; set; }

        [Inject(true)]
        public EnterBattleChecker enterBattleChecker { private get; set; }

        [Inject(true)]
        public RobotValidator robotValidator { private get; set; }

        [Inject(true)]
        public IGameObjectFactory gameObjectFactory { private get; set; }

        [Inject(true)]
        public IServiceRequestFactory serviceFactory { private get; set; }

        [Inject(true)]
        public AutoRepairController autoRepair { private get; set; }

        //Settings
        public GuiScreens screenType { get { return GuiScreens.PracticeMode; } }

        public TopBarStyle topBarStyle { get { return TopBarStyle.OffScreen; } }

        public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyEsc; } }

        public bool isScreenBlurred { get { return false; } }
        
        /// <summary>
        /// Returns false in every case, so the screen never reports itself as open.
        /// </summary>
        public bool IsActive()
        {
            return false;
        }

        public GUIShowResult Show()
        {
            if (enterBattleChecker.IsMachineValidForBattle())
            {
                // Only the first successful Show builds the dialog; later calls reuse the stored
                // object.
                if (loadingScreen == null)
                {
                    loadingScreen = gameObjectFactory.Build("FadeInLoadingDialog");
                    loadingScreen.name = "ValidatingRobotLoadingScreen";
                    loadingScreen.GetComponent<GenericLoadingScreen>().text = "Validating Robot";
                }
                loadingScreen.SetActive(true);

                // The repair is sped up only while one is running.
                if(autoRepair.repairing)
                {
                    autoRepair.SpeedUpRepair(false);
                }

                ExecuteSwitchCommand();
                return GUIShowResult.Showed;
            }

            return GUIShowResult.NotShowedSlim;
        }

        /// <summary>
        /// Reports success but does not deactivate the loading dialog.
        /// </summary>
        public bool Hide()
        {
            return true;
        }

        void ExecuteSwitchCommand()
        {
            // Replaces the "Validating Robot" text that was set when the dialog was built.
            loadingScreen.GetComponent<GenericLoadingScreen>().text = "Contacting the server";
            ITask task = serviceFactory.Create<ILoadLocalConfigRequest>();
            task.Execute();
            
            SwitchToSinglePlayerPlanetCommand command = commandFactory.Build<SwitchToSinglePlayerPlanetCommand>(worldSwitching);
            command.Execute();
        }

        void ManuallyHideScreen()
        {
            if (loadingScreen)
            {
                loadingScreen.SetActive(false);
            }

            guiInputController.ChangeScreenState(screenType, GuiInputType.Hide);
        }

        GameObject loadingScreen;
    }
}
