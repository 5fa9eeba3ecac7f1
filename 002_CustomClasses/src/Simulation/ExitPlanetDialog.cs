/*
 * Confirmation dialog for leaving the current match. Start subscribes to screen state changes,
 * pushes the cursor's free mode and rewrites the labels. Button messages arrive through Listen:
 * confirm asks the controller to exit, and cancel only closes. Every close path deactivates and
 * destroys the dialog, and OnDestroy removes the screen-state subscription.
 */
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public sealed class ExitPlanetDialog : MonoBehaviour, IChainListener
    {
        [Inject(true)]
        public ICursorMode cursorMode { private get; set; }

        [Inject(true)]
        internal GUI.IExitPlanetDialogController controller { private get; set; }
        [Inject(true)]
        internal GUIInputController gui { private get; set; }

        public void Listen<T>(T message)
        {
            if( message is ButtonType )
            {
                // A generic T cannot be cast directly to the enum, so the value goes through
                // object first.
                ButtonType buttonType = (ButtonType)(object)message;
                if( buttonType == ButtonType.Confirm )
                {
                    OnConfirm();
                }
                if( buttonType == ButtonType.Cancel )
                {
                    OnCancel();
                }
            }
        }
        private void Start()
        {
            gui.OnScreenStateChange += ScreenStateChanged;
            Open();
            bool hasRespawns = GameModeUtil.HasRespawns( WorldSwitching.GetGameModeType() );
            var labels = GetComponentsInChildren<UILabel>();
            foreach( var label in labels )
            {
                if( label.gameObject.name == "LabelOk" )
                {
                    label.text = "QUIT";
                }
                // In a replay the body text is replaced. Otherwise, in multiplayer modes with
                // respawns, the warning is appended to the existing body text.
                if(WorldSwitching.GetGameState() == GameState.SimulationReplay && label.gameObject.name == "LabelBody")
                {
                    label.text = "Quit replay?";
                }
                else if ( hasRespawns && WorldSwitching.IsMultiplayer() && label.gameObject.name == "LabelBody" )
                {
                    label.text += "\n[de0000]Your team needs you!\n[b]You will not receive any RP, TP or GC for quitting.";
                }
            }
        }

        private void OnDestroy()
        {
            gui.OnScreenStateChange -= ScreenStateChanged;
        }

        private void ScreenStateChanged()
        {
            // A screen change closes the dialog with popFreeMode false, which leaves the cursor
            // stack as it is.
            Close(false);
        }

        private void OnConfirm()
        {
            controller.OnConfirmExit();
            Close();
        }

        private void OnCancel()
        {
            Close();
        }

        private void Open()
        {
            cursorMode.PushFreeMode();
        }

        private void Close(bool popFreeMode = true)
        { 
            if (popFreeMode)
            {
                cursorMode.PopFreeMode();
            }
            // Deactivating first hides the dialog at once, since Destroy only takes effect at the
            // end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
