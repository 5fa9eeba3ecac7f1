/*
 * Decodes one player's battle score record, either from its own byte array or from a reader shared
 * with a batch message.
 */
using CustomClasses.ReadWrite;
using CustomClasses.ReplaySystem;

internal sealed class SyncPlayerBattleScoreDataDependency : NetworkEvents.NetworkDependency
{
    public SyncPlayerBattleScoreDataDependency(byte[] data) : base(data) { }

    public SyncPlayerBattleScoreDataDependency(FastBinaryReader reader)
    {
        Read(reader);
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader fastBinaryReader = new FastBinaryReader(data))
        {
            Read(fastBinaryReader);
        }
    }

    /// <summary>
    /// Fields are read in a fixed order. The two optional trailing fields depend on the game mode
    /// that is current while reading, so sender and reader must be in the same mode.
    /// </summary>
    internal void Read(FastBinaryReader reader)
    {
        this.playerId = reader.ReadByte();
        this.deaths = reader.ReadByte();
        this.assists = reader.ReadByte();
        this.healCpu = reader.ReadUInt24();
        this.damageCpu = reader.ReadUInt24();
        this.defenseCpu = reader.ReadUInt24();
        this.protectionCpu = reader.ReadUInt24();
        this.scouting = reader.ReadUInt16();
        this.towersCapturedOrBaseSegments = reader.ReadByte();
        // TDM points are present only when the replay compatibility version is 6312 or higher.
        // Fields that are not read keep their previous value, which is 0 on a new object.
        if (GetCurrentGamemode() == GameModeType.TDM && ReplayStatic.CompatibilityGameVersion >= 6312)
        {
            this.tdmPoints = reader.ReadUInt24();
        }

        if (GetCurrentGamemode() == GameModeType.CTF)
        {
            this.protoniumCpu = reader.ReadUInt24();
        }
    }

    private static GameModeType GetCurrentGamemode() {
        return WorldSwitching.GetGameModeType();
    }

	internal byte playerId;

	internal byte deaths;

	internal byte assists;

	internal uint healCpu;

	internal uint damageCpu;

	internal uint defenseCpu;

	internal uint protectionCpu;

	internal uint protoniumCpu;

	internal uint tdmPoints;

	internal byte towersCapturedOrBaseSegments;

	internal ushort scouting;
}
