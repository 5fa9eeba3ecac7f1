/*
 * Turns the world-switch button into an exit-planet request: a press starts a teleport attempt,
 * and a release ends it and then runs ConfirmExitPlanetCommand only if the cooldown controller
 * allows teleporting and the cursor is locked.
 */
using Framework.ES;
using UnityEngine;

namespace Simulation
{
	internal sealed class WorldSwitchInputPlanetMultiplayer:IComponent, IInputComponent, IHandleWorldSwitchInput
	{
		public WorldSwitchInputPlanetMultiplayer(Svelto.Command.ICommandFactory commandFactory, ICursorMode cursorMode, ITeleportCooldownController teleportCooldownController)
		{
			_commandFactory = commandFactory;
			_cursorMode = cursorMode;
			_teleportCooldownController = teleportCooldownController;
		}

		public void HandleWorldSwitchInput(bool buttonDown)
		{
			if (buttonDown)
			{
				_teleportCooldownController.TeleportAttemptStarted();
				return;
			}
			_teleportCooldownController.TeleportAttemptEnded();
			// The attempt is ended before TeleportIsAllowed is asked, so the controller sees the
			// finished attempt when it decides.
			if (_teleportCooldownController.TeleportIsAllowed() && _cursorMode.currentMode == Mode.Lock)
			{
				ConfirmExitPlanetCommand confirmExitPlanetCommand = _commandFactory.Build<ConfirmExitPlanetCommand>();
				confirmExitPlanetCommand.Execute();
			}
		}

		private Svelto.Command.ICommandFactory _commandFactory;
		private ICursorMode _cursorMode;
		private ITeleportCooldownController _teleportCooldownController;
	}
}
