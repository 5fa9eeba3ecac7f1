/*
 * Network payload announcing a heal aura's owner, radius, expiry time and healing per second.
 * Deserialise reads a one-byte player id, two 32-bit floats and a 24-bit unsigned rate, in that
 * order.
 */
using CustomClasses;
using CustomClasses.ReadWrite;

internal class HealAuraStartDependency : NetworkEvents.NetworkDependency
{
	public int		playerId;
	public float	radius;
	public float	expiresAt;
	public uint		healthPerSecond;
	
	
	public HealAuraStartDependency(byte[] data) : base(data) {}
	
	public HealAuraStartDependency(int playerId, float radius, float expiresAt, uint healthPerSecond)
	{
		this.playerId	= playerId;
		this.radius		= radius;
		this.expiresAt	= expiresAt;
		this.healthPerSecond = healthPerSecond;
    }
	public override void Deserialise(byte[] data)
	{
		using (FastBinaryReader binaryReader = new FastBinaryReader(data))
		{
			playerId = binaryReader.ReadByte();
			radius = binaryReader.ReadSingle();
			expiresAt = binaryReader.ReadSingle();
			// Only 24 bits are read, so the rate can be at most 16,777,215.
			healthPerSecond = binaryReader.ReadUInt24();
		}
    }
}
