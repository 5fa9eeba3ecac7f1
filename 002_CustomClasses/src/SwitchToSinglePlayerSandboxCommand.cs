/*
 * Command whose execution hands the planet-sandbox switch routine of the given world-switching
 * object to the shared task runner.
 */
using Svelto.Command;

internal sealed class SwitchToSinglePlayerSandboxCommand : ICommand
{
	public SwitchToSinglePlayerSandboxCommand(WorldSwitching worldSwitching)
	{
		this._worldSwitching = worldSwitching;
	}

	public void Execute()
	{
		TaskRunner.Instance.Run(this._worldSwitching.SwitchToPlanetSandbox());
	}

	private WorldSwitching _worldSwitching;
}
