/// <summary>
/// Notified with an enemy flag and a colour team id when a machine is recoloured.
/// </summary>
internal interface INotifyMachineRecoloured
{
    void OnMachineRecoloured(bool isEnemy, int colourTeamId);
}
