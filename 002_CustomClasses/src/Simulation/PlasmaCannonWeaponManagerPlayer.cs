/*
 * Player-side plasma cannon manager that blocks firing while all weapons are destroyed, while an
 * alignment rectifier runs, or during respawn. A local machine switch drops the pending volley,
 * ends any rectifier pause and clears the fire flags. While the rectifier runs, its pause state is
 * pushed to every weapon ever registered, including ones removed without complete unregistration.
 */
using CustomClasses.ReplaySystem;
using CustomClasses.Simulation.RobotSwitching;
using Framework.ES;

namespace Simulation
{
	internal class PlasmaCannonWeaponManagerPlayer : PlasmaCannonWeaponManager, IComponent, IAlignmentRectifierPausable, INotifiableOnRespawn
	{
		private bool _isRespawning;

		public bool alignmentRecifierPaused { get; private set; }

		public PlasmaCannonWeaponManagerPlayer(
			MachineSwitchDispatcher switchDispatcher,
			PlayerTeamsContainer teamsContainer,
			PlayerModifierContainer modifierContainer,
			IReplayRecorder replayRecorder,
			IReplayPlayer replayPlayer,
			bool isMegabot)
			: base(teamsContainer, modifierContainer, replayRecorder, replayPlayer, isMegabot)
		{
			switchDispatcher.onLocalSwitchMachine += HandleLocalMachineSwitched;
		}

		/// <summary>
		/// Emptying both sets lets the next update choose a fresh volley for the new machine.
		/// </summary>
		private void HandleLocalMachineSwitched(int playerId, int machine)
		{
			_weaponsForNextFire.Clear();
			_weaponsForNextFlam.Clear();
			AlignmentRectifierEnded();
			pressedFire = false;
			justFired = false;
		}

		public override bool CanFire(InternalBaseWeapon checkWeapon)
		{
			if (_destroyed || alignmentRecifierPaused || _isRespawning)
			{
				return false;
			}

			return base.CanFire(checkWeapon);
		}

		/// <summary>
		/// Clearing the sets drops the current volley, so a new one is picked after the pause.
		/// </summary>
		public void AlignmentRectifierStarted()
		{
			alignmentRecifierPaused = true;
			this._weaponsForNextFire.Clear();
			this._weaponsForNextFlam.Clear();

			foreach (InternalPlasmaCannon weapon in _allWeapons)
			{
				weapon.SetRectifierStatus(alignmentRecifierPaused);
			}
		}

		public void AlignmentRectifierEnded()
		{
			alignmentRecifierPaused = false;
			foreach (InternalPlasmaCannon weapon in _allWeapons)
			{
				weapon.SetRectifierStatus(alignmentRecifierPaused);
			}
		}

		/// <summary>
		/// While active, CanFire returns false for every weapon.
		/// </summary>
		public void RespawnActive(bool active)
		{
			_isRespawning = active;
		}
	}
}
