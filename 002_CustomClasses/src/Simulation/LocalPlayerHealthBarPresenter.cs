/*
 * Keeps the local player's health bar views in step with health events. Once injected, it
 * subscribes to health init, health change, machine destruction and local machine switch events,
 * and unsubscribes when the framework is destroyed. A health change for the local player is looked
 * up by player id and the last switched machine id, then turned into a ratio and pushed to every
 * registered view. Views join and leave through Register and Unregister.
 */
using Svelto.IoC;

namespace Simulation
{
	sealed internal class LocalPlayerHealthBarPresenter : Svelto.Context.IWaitForFrameworkDestruction, IInitialize
	{
		[Inject(true)] internal PlayerTeamsContainer             playerTeamsContainer   { private get; set; }
		[Inject(true)] internal HealthTracker                    healthTracker          { private get; set; }
		[Inject(true)] internal DestructionReporter              destructionReporter    { private get; set; }
		[Inject(true)] internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { private get; set; }

		/// <summary>
		/// Each subscription here is paired with a removal in OnFrameworkDestroyed using the same
		/// handler, so changes to one must be mirrored in the other.
		/// </summary>
		public void OnDependenciesInjected()
		{
			healthTracker.OnPlayerHealthInit   += HandleOnPlayerHealthInit;
			healthTracker.OnPlayerHealthChanged+= HandleOnPlayerHealthChanged;

			destructionReporter.OnMachineDestroyed += HandleMachineDestroyed;

			switchDispatcher.onLocalSwitchMachine += LocalMachineSwitched;
		}

		public void OnFrameworkDestroyed()
		{
			healthTracker.OnPlayerHealthInit   -= HandleOnPlayerHealthInit;
			healthTracker.OnPlayerHealthChanged-= HandleOnPlayerHealthChanged;

			destructionReporter.OnMachineDestroyed -= HandleMachineDestroyed;

			switchDispatcher.onLocalSwitchMachine -= LocalMachineSwitched;
		}

		void HandleMachineDestroyed(int playerId)
		{
			if(playerTeamsContainer.IsMe(playerId, TargetType.Player))
			{
				// A destroyed local machine shows an empty bar directly, without reading the
				// health state.
				foreach(var view in _views)
					view.UpdateHealth(0f);
			}
		}

		void LocalMachineSwitched(int playerId, int machineId)
		{
			// Stays 0 until the first switch event, and UpdateHealth reads health for whichever
			// machine id was stored last.
			_localMachineId = machineId;
		}

		public void Register(ILocalPlayerHealthBarView playerHealthBarView)
		{
			_views.Add(playerHealthBarView);			
		}

		public void Unregister(ILocalPlayerHealthBarView playerHealthBarView)
		{
			_views.Remove(playerHealthBarView);			
		}

		void HandleOnPlayerHealthChanged(int shooterId, int hitPlayerId, int deltaHealth, TargetType shooterTargetType)
		{
			if (playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player))
			{
				UpdateHealth(hitPlayerId);
			}
		}

		void HandleOnPlayerHealthInit(int playerId, int health)
		{
			if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
			{
				foreach(var view in _views)
					view.InitializeHealth();
			}
		}

		void UpdateHealth(int pid)
		{
			var healthState = healthTracker.GetHealthStateLookupKey(LookupKey.GetCombinedKeyPlayer(pid, _localMachineId));
			
			float currentHealth = healthState.currentHealth;
			float currentMaxHealth = healthState.currentMaxHealth;
			
			// For example, 50 current out of 200 max gives 0.25 for every view.
			var healthRatio = currentHealth / currentMaxHealth;

			foreach(var view in _views)
			{
				view.UpdateHealth(healthRatio);
			}
		}

		int _localMachineId;

		System.Collections.Generic.List<ILocalPlayerHealthBarView> _views = new System.Collections.Generic.List<ILocalPlayerHealthBarView>();
	}
}
