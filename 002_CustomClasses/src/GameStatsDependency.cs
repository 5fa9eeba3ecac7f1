/*
 * Decodes per-team stats: a team-count byte, then a float and a 16-bit integer per team, then two
 * trailing floats.
 */
using CustomClasses.ReadWrite;

internal sealed class GameStatsDependency : NetworkEvents.NetworkDependency
{
    public GameStatsDependency(byte[] data) : base(data)
    {
    }

	public override void Deserialise(byte[] data)
	{
		using (FastBinaryReader fastBinaryReader = new FastBinaryReader(data))
		{
			int num = fastBinaryReader.ReadByte();
			// Arrays are sized by the received count, not fixed at two; a count of 0 leaves them
			// empty.
			this.protonivity = new float[num];
			this.respawnReduction = new int[num];
			for (int i = 0; i < num; i++)
			{
				this.protonivity[i] = fastBinaryReader.ReadSingle();
				this.respawnReduction[i] = fastBinaryReader.ReadInt16();
			}
			this.fusionShieldHealMult = fastBinaryReader.ReadSingle();
			this.baseDamageMult = fastBinaryReader.ReadSingle();
		}
	}

	public float[] protonivity;

	public int[] respawnReduction;

	public float fusionShieldHealMult;

	public float baseDamageMult;
}
