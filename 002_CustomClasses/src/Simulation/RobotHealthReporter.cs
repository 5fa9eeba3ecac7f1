/*
 * Reports the local player's health to a service once per match, but only in multiplayer. When the
 * local machine is killed, it sends the fixed value 0.5. When the world switches, a coroutine
 * sends the current health percent instead. Two flags are shared by all paths: _reportedHealth
 * blocks a second report, and _reporting marks a request still waiting for its answer. A failed
 * request clears both flags, so a later kill or game end can send again.
 */
namespace Simulation
{
    [System.ObsoleteAttribute]
    internal sealed class RobotHealthReporter : Svelto.Context.IWaitForFrameworkDestruction, Svelto.IoC.IInitialize
    {
        public RobotHealthReporter() { }
        [Svelto.IoC.Inject(true)]
        public DestructionReporter destructionReporter { private get; set; }
        [Svelto.IoC.Inject(true)]
        public WorldSwitching worldSwitching { private get; set; }
        [Svelto.IoC.Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Svelto.IoC.Inject(true)]
        public Svelto.ServiceLayer.IServiceRequestFactory serviceFactory { private get; set; }
        [Svelto.IoC.Inject(true)]
        public HealthTracker healthTracker { private get; set; }

        /// <summary>
        /// Sent in place of a health percent when the local player's machine is destroyed.
        /// </summary>
        private const float DESTROYED_DAMAGE_BONUS = 0.5f;
        /// <summary>
        /// Seconds that OnGameEnds will wait for pending requests, counted once from when the
        /// coroutine starts running.
        /// </summary>
        private const float MAX_TELEPORT_DELAY = 6f;

        private bool _reportedHealth = false;
        private bool _reporting = false;

        public void OnDependenciesInjected()
        {
            // Handlers are only attached in multiplayer, so nothing is reported in other modes.
            if (WorldSwitching.IsMultiplayer())
            {
                destructionReporter.OnMachineKilled += new DestructionReporter.OnMachineKilledDelegate(OnMachineKilled);
                // Calling an iterator method runs none of its body, so the start time inside
                // OnGameEnds is taken when the coroutine is first advanced, not here.
                worldSwitching.OnWorldIsSwitching.Add(OnGameEnds());
            }
        }

        public void OnFrameworkDestroyed()
        {
            if (destructionReporter != null)
            {
                // Removing a fresh delegate works because delegates compare equal by target and
                // method.
                destructionReporter.OnMachineKilled -= new DestructionReporter.OnMachineKilledDelegate(OnMachineKilled);
            }
        }

        private void OnMachineKilled(System.Int32 ownerId, System.Int32 shooterId)
        {
            // Only the local player's own machine counts, and only if no report has succeeded or
            // is still pending.
            if (playerTeamsContainer.IsMe(ownerId, TargetType.Player) && !_reportedHealth)
            {
                SendCurrentHealth(DESTROYED_DAMAGE_BONUS);
            }
        }

        private System.Collections.IEnumerator OnGameEnds()
        {
            float awardTimeStart = UnityEngine.Time.time;
            // Waits for a kill-triggered request to answer, giving up at the deadline; for
            // example, a start at 100 s stops waiting at 106 s.
            while (_reporting && UnityEngine.Time.time < awardTimeStart + MAX_TELEPORT_DELAY)
            {
                yield return null;
            }
            // Skipped when a kill report already went out, or when the local player's id is not
            // yet known.
            if (!_reportedHealth && playerTeamsContainer.OwnIdIsRegistered())
            {
                float health = healthTracker.GetCurrentHealthPercent(playerTeamsContainer.localPlayerId);
                SendCurrentHealth(health);
            }
            // Shares the first loop's deadline, so both waits together end by six seconds after
            // the start.
            while (_reporting && UnityEngine.Time.time < awardTimeStart + MAX_TELEPORT_DELAY)
            {
                yield return null;
            }
        }

        private void SendCurrentHealth(System.Single health)
        {
            // Both flags are set before Execute, so a trigger arriving while the request runs
            // cannot send a second report.
            _reportedHealth = true;
            _reporting = true;
            INotifyCurrentHealth request = serviceFactory.Create<INotifyCurrentHealth>();
            request.SetAnswer(new Svelto.ServiceLayer.ServiceAnswer(new System.Action(OnServiceSuccess), new System.Action<Svelto.ServiceLayer.ServiceBehaviour>(OnServiceFail)));
            request.Inject(health);
            request.Execute();
        }

        private void OnServiceSuccess()
        {
            _reporting = false;
        }

        private void OnServiceFail(Svelto.ServiceLayer.ServiceBehaviour behaviour)
        {
            // Clearing _reportedHealth lets the next kill or game end retry the report.
            _reportedHealth = false;
            _reporting = false;
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }
    }
}
