/*
 * Asks the player to leave their platoon before an action that would turn the robot into a
 * megabot. Each public method first fetches platoon data from the social service. If the player is
 * in a platoon, it asks the robot tier whether the action makes a megabot, and if so shows a
 * YES/NO dialog. Choosing YES runs LeavePlatoonCommand and then the YES continuation. When the
 * player is not in a platoon, or the action does not make a megabot, the continuation runs at once
 * with no dialog.
 */
using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Mothership
{
    internal sealed class InterruptedAction
    {
        #region External dependencies
        [Inject(true)] public IRobotTier robotTier { private get; set; }
        [Inject(true)] public GenericInfoDisplay infoDisplay { private get; set; } // can move to lower level if needed
        #region Service
        // lowlevel dependencies
        [Inject(true)] public SocialServiceLayer.ISocialRequestFactory socialRequestFactory { private get; set; }
        [Inject(true)] public Svelto.Command.ICommandFactory commandFactory { private get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Two asynchronous steps run before onComplete: the platoon request, then the placement
        /// check. The dialog receives null for NO, so declining just closes it and onComplete is
        /// not called.
        /// </summary>
        public void LeavePlatoonIfCreatingMegabot(CubeTypeID cubeId, System.Action onComplete)
        {
            GetPlatoonData(delegate (Platoon platoon)
            {
                if (platoon.isInPlatoon)
                {
                    robotTier.WillCubePlacementMakeMegabot(cubeId, delegate (bool isMegabot)
                    {
                        if (isMegabot)
                            DisplayLeavePlatoonDialog(onComplete, null, StringCode.PLACE_CUBE_MAKES_MEGABOT);
                        else if (onComplete != null)
                            onComplete();
                    });
                }
                else if (onComplete != null)
                    onComplete();
            });
        }

        /// <summary>
        /// Follows the same flow as LeavePlatoonIfCreatingMegabot, but checks whether the given
        /// garage tier is a megabot. It also passes onCompleteNo to the dialog so the caller hears
        /// when the player declines. onCompleteNo is not called on the paths that show no dialog.
        /// </summary>
        public void LeavePlatoonIfSwitchingToMegabot(uint tier, System.Action onCompleteYes, System.Action onCompleteNo)
        {
            GetPlatoonData(delegate (Platoon platoon)
            {
                if (platoon.isInPlatoon)
                {
                    robotTier.IsMegabot(tier, delegate (bool isMegabot)
                    {
                        if (isMegabot)
                            DisplayLeavePlatoonDialog(onCompleteYes, onCompleteNo, StringCode.SWITCH_GARAGE_TO_MEGABOT);
                        else if (onCompleteYes != null)
                            onCompleteYes();
                    });
                }
                else if (onCompleteYes != null)
                    onCompleteYes();
            });
        }

        void DisplayLeavePlatoonDialog(System.Action onCompleteYes, System.Action onCompleteNo, StringCode msg)
        {
            GenericErrorData res = new GenericErrorData(StringTableBase<StringTable>.Instance.GetTitle(msg),
                                                        StringTableBase<StringTable>.Instance.GetBody(msg),
                                                        "YES",
                                                        "NO",
                                                        delegate ()
                                                        {
                                                            // The leave command is executed before the YES
                                                            // continuation is called.
                                                            commandFactory.Build<LeavePlatoonCommand>().Execute();

                                                            if (onCompleteYes != null)
                                                                onCompleteYes();
                                                        },
                                                        delegate ()
                                                        {
                                                            if (onCompleteNo != null)
                                                                onCompleteNo();
                                                        }
            );

            infoDisplay.ShowInfoDialogue(res);
        }

        void GetPlatoonData(System.Action<Platoon> onComplete)
        {
           // Request errors are handed to ErrorWindow.ShowStandardErrorWindow.
           socialRequestFactory.Create<SocialServiceLayer.IGetPlatoonDataRequest>().
                SetAnswer(new ServiceAnswer<Platoon>(onComplete, ErrorWindow.ShowStandardErrorWindow)).
                Execute();
        }
    }
}
