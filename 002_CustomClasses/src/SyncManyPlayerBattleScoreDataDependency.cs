/*
 * Decodes a batch of player score records: a count byte, then that many records read one after
 * another from the same reader.
 */
using CustomClasses.ReadWrite;

internal sealed class SyncManyPlayerBattleScoreDataDependency : NetworkEvents.NetworkDependency
{
    public SyncManyPlayerBattleScoreDataDependency(byte[] data) : base(data)
	{
	}

	internal SyncPlayerBattleScoreDataDependency[] dependencies { get; private set; }

	public override void Deserialise(byte[] data)
	{
		using (FastBinaryReader fastBinaryReader = new FastBinaryReader(data))
		{
			byte b = fastBinaryReader.ReadByte();
			this.dependencies = new SyncPlayerBattleScoreDataDependency[b];
			for (int i = 0; i < b; i++)
			{
				// Each record advances the shared reader, so the records must be read in order.
				this.dependencies[i] = new SyncPlayerBattleScoreDataDependency(fastBinaryReader);
			}
		}
	}
}
