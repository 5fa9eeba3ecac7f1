/*
 * ISpotManager with spotting switched off. On framework start it completes the SpotEnemyDisabled
 * hint. Registered marker and cooldown views are disabled and hidden, and a remote spot only logs
 * a warning. Its three events are never raised here.
 */
namespace Simulation
{
    using Svelto.Context;
    using Svelto.IoC;
    using System;

    internal class SpotManagerMock : ISpotManager, IWaitForFrameworkInitialization
    {
        public event Action<int> EnemySpotted;
        public event Action<float> SpotCooldownTriggered;
        public event Action<int> SpotEnded;

        [Inject]
        internal HintSystemController hints { private get; set; }

        public void OnFrameworkInitialized()
        {
            this.hints.ConditionCompleted(HintType.SpotEnemyDisabled);
        }

        /// <summary>
        /// Both RegisterView overloads disable the component and deactivate its GameObject.
        /// </summary>
        public void RegisterView(SpottedMarkerView view)
        {
            view.enabled = false;
            view.gameObject.SetActive(false);
        }

        public void RegisterView(SpotCooldownDisplay view)
        {
            view.enabled = false;
            view.gameObject.SetActive(false);
        }

        public void RemoteEnemySpottedReceived(int pid)
        {
            Utility.Console.LogWarning("received RemoteEnemySpottedReceived in SpotManagerMock. This shouldn't happen.");
        }
    }
}
