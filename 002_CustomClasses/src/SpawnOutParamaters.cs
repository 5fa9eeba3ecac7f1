/// <summary>
/// Who left the battle field: the player and which of their machines, with the containers the
/// listeners look them up in.
/// </summary>
internal sealed class SpawnOutParamaters
{
	public readonly int playerId;
	public readonly int machineId;
	public readonly string playerName;
	public readonly LivePlayersContainer livePlayersController;
	public readonly MachineRootContainer machineRootContainer;
	public readonly NetworkMachineManager machineManager;

	public SpawnOutParamaters(int playerId, int machineId, string playerName, LivePlayersContainer livePlayersController,
		MachineRootContainer machineRootContainer, NetworkMachineManager machineManager)
	{
		this.playerId = playerId;
		this.machineId = machineId;
		this.playerName = playerName;
		this.livePlayersController = livePlayersController;
		this.machineRootContainer = machineRootContainer;
		this.machineManager = machineManager;
	}

	/// <summary>
	/// Machine 0 is the player's main robot; the others are the robots they can switch to.
	/// </summary>
	public bool isPrimaryMachine
	{
		get { return machineId == 0; }
	}

	public bool isOtherMachine
	{
		get { return machineId != 0; }
	}
}
