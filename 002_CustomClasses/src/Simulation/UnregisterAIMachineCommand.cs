using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Removes an AI robot from every container it was registered in, telling listeners it left
    /// while its registrations are still in place.
    /// </summary>
    internal sealed class UnregisterAIMachineCommand : ICommand
    {
        readonly int _player;

        [Inject] public DrivingSeatsContainer drivingSeatsContainer { private get; set; }
        [Inject] public PlayerKillsContainer playerKillsContainer { private get; set; }
        [Inject] public PlayerNamesContainer playerNamesContainer { private get; set; }
        [Inject] public PlayerModifierContainer playerModifiersContainer { private get; set; }
        [Inject] public LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject] public WeaponsContainer weaponsContainer { private get; set; }
        [Inject] public WeaponRaycastContainer weaponRaycastContainer { private get; set; }
        [Inject] public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject] public MachineSpawnDispatcher machineDispatcher { private get; set; }
        [Inject] public MachineRespawner respawner { private get; set; }
        [Inject] public CustomClasses.Simulation.MachinesContainer altMachinesContainer { private get; set; }

        public UnregisterAIMachineCommand(int player)
        {
            _player = player;
        }

        public void Execute()
        {
            respawner.CurePlayerCubes(_player);

            machineDispatcher.RaisePlayerSpawnedOut(_player, 0, playerNamesContainer.GetPlayerName(_player));
            weaponsContainer.UnregisterWeapons(_player);
            weaponRaycastContainer.UnregisterWeaponRaycast(_player);
            playerNamesContainer.UnregisterPlayerName(_player);
            playerKillsContainer.UnregisterPlayerKills(_player);
            playerTeamsContainer.UnregisterPlayerTeam(TargetType.Player, _player);
            drivingSeatsContainer.UnregisterDrivingSeat(TargetType.Player, _player);
            livePlayersContainer.MarkAsDead(TargetType.Player, _player);
            playerModifiersContainer.UnregisterPlayer(_player);
            altMachinesContainer.UnregisterPlayer(_player);
        }
    }
}
