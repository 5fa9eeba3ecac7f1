/*
 * Shared end-of-battle flow for client commands. Execute deactivates the data sender, runs the
 * subclass's OnExecute, and then writes GetOutcome as a byte into replay metadata if a recording
 * is active. Subclasses can call ExitOnAnimationEnd, which starts a coroutine. The coroutine waits
 * for the animation to stop, waits one more second, stays put while the score screen is open, and
 * then calls Exit. By default Exit builds and runs SwitchToMothershipCommand.
 */
using System.Collections;
using CustomClasses.ReplaySystem;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation.Network
{
    internal abstract class TriggerGameEndClientCommandBase : ICommand
    {
		[Inject(true)]
		internal ICommandFactory commandFactory { private protected get; set; }

		[Inject(true)]
		internal IGameObjectFactory gameObjectFactory { private protected get; set; }
		
		[Inject(true)]
		internal CustomClasses.UI.BattleScoreScreenController scoreScreenController { private protected get; set; }

		[Inject(true)]
		internal DataSenderClient dataSender { private get; set; }

        [Inject(true)]
        protected BattleEndReporter battleEndReporter { get; set; }

        [Inject(true)]
        protected IReplayRecorder replayRecorder { get; set; }

		public void Execute()
		{
			dataSender.Deactivate();
			OnExecute();

            ReplayRecordOutcome();
		}

		protected abstract void OnExecute();

		protected virtual void PlayGUI()
		{ }

        protected abstract CustomClasses.BattleOutcome GetOutcome();

        void ReplayRecordOutcome()
        {
			try
			{ 
				// Any failure while recording is logged and swallowed, so Execute still completes
				// after OnExecute.
				if (replayRecorder != null && replayRecorder.IsRecording)
					replayRecorder.MetadataRecorder.SetByte(ReplayStatic.ByteBattleOutcome, (byte)GetOutcome());
			}
			catch(System.Exception e)
			{
				Utility.Console.LogError(new System.Exception("Failed to record battle outcome to replay. ", e));
			}
        }
		
		protected void ExitOnAnimationEnd(Animation animation)
		{
			TaskRunner.Instance.Run(ExitOnAnimationEnd_Task(animation));
		}

		IEnumerator ExitOnAnimationEnd_Task(Animation animation)
		{
			// A null animation skips straight to the one-second wait.
			if (animation != null)
			{
				while (animation.isPlaying)
				{
					yield return null;
				}
			}

			yield return WaitCache.GetWait(1f);

			if (scoreScreenController != null)
			{
				scoreScreenController.OpenOnGameEnd();
				// Yields one frame at a time until the score screen closes. With no controller
				// injected, the coroutine goes straight to Exit.
				while (scoreScreenController.IsActive())
				{
					yield return null;
				}
			}

			Exit();
		}

		/// <summary>
		/// Virtual, so a subclass can replace the mothership switch with its own exit.
		/// </summary>
		protected virtual void Exit()
		{
			var command = commandFactory.Build<SwitchToMothershipCommand>();
			command.Execute();
		}
	}
}
