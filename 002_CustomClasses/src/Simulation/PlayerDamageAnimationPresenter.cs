/*
 * Forwards health events to the damage view, but only those about the local player. The view hands
 * itself in through Register when it starts, and the view's OnDestroy calls this class's OnDestroy
 * to unsubscribe from the health tracker.
 */
using Holoville.HOTween;
using UnityEngine;
using Svelto.IoC;

namespace Simulation
{
	internal sealed class PlayerDamageAnimationPresenter : IInitialize
	{
		[Inject(true)]
		internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

		[Inject(true)]
		internal HealthTracker healthTracker { private get; set; }

		private PlayerDamageAnimationView _view;

		public void Register(PlayerDamageAnimationView view)
		{
			_view = view;
		}

		public void OnDependenciesInjected()
		{
			healthTracker.OnPlayerHealthInit += HandleOnPlayerHealthInit;
			healthTracker.OnPlayerHealthChanged += HandleOnPlayerHealthChanged;
		}

		private void HandleOnPlayerHealthChanged(int shooterId, int hitPlayerId, int deltaHealth, TargetType shooterTargetType)
		{
			if (!playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player))
			{
				return;
			}

			// Events that arrive before a view has registered would reach a null _view.
			_view.UpdateBar(deltaHealth);
		}

		private void HandleOnPlayerHealthInit(int playerId, int health)
		{
			if (!playerTeamsContainer.IsMe(playerId, TargetType.Player))
			{
				return;
			}

			// Initial health is passed as both current and total, so the bar starts full.
			_view.InitHealth(health, health);
		}

		public void OnDestroy()
		{
			healthTracker.OnPlayerHealthInit -= HandleOnPlayerHealthInit;
			healthTracker.OnPlayerHealthChanged -= HandleOnPlayerHealthChanged;
		}
	}
}
