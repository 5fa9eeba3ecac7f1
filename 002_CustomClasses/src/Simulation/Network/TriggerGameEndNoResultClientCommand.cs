/*
 * Ends a match with an unknown outcome: instead of showing a result screen, it waits half a second
 * in a coroutine and then calls ExitOnAnimationEnd with no animation.
 */
namespace Simulation.Network
{
    using System.Collections;

    using CustomClasses;

    using UnityEngine;

    using Utility;

    internal sealed class TriggerGameEndNoResultClientCommand : TriggerGameEndClientCommandBase
    {
        public const float GAME_END_WAIT = 0.5f;

        #region AbstractCommand

        protected override BattleOutcome GetOutcome()
        {
            return BattleOutcome.Unknown;
        }

        protected override void OnExecute()
        {
            TaskRunner.Instance.Run(SwitchToMothership());
        }

        #endregion

        private IEnumerator SwitchToMothership()
        {
            yield return WaitCache.GetWait(GAME_END_WAIT);
            ExitOnAnimationEnd(null);
        }
    }
}
