/*
 * Handles a confirmed exit. It marks a teleport attempt, runs a teleport-out command only when the
 * cooldown controller allows it, and always ends the attempt 2.5 seconds later through a
 * coroutine.
 */
using Svelto.Command;
using Svelto.IoC;
using System.Collections;

namespace Simulation
{
    class ExitPlanetDialogController : GUI.IExitPlanetDialogController
    {
        [Inject(true)]
        public NetworkMachineManager machinManager { private get; set; }

        [Inject(true)]
        public ITeleportCooldownController cooldownController { private get; set; }

        [Inject(true)]
        public ICommandFactory commandFactory { private get; set; }

        public void OnConfirmExit()
        {
            cooldownController.TeleportAttemptStarted();
            if (cooldownController.TeleportIsAllowed())
            {
                var teleportOutCommand = commandFactory.Build<TeleportOutCommand>();
                teleportOutCommand.Execute();
            }

            // The end is scheduled whether or not the command ran, so every started attempt is
            // closed.
            TaskRunner.Instance.Run(TeleportAttemptEnd());
        }

        IEnumerator TeleportAttemptEnd()
        {
            yield return WaitCache.GetWait(2.5f);
            cooldownController.TeleportAttemptEnded();
        }
    }
}
