/// <summary>
/// A network dependency that carries an owner id serialised as a single byte, so only values from 0
/// to 255 survive the round trip.
/// </summary>
internal sealed class PlayerIdDependency : NetworkEvents.NetworkDependency
{
	public int owner;

	public PlayerIdDependency(byte[] data)
		: base(data)
	{
	}

	public PlayerIdDependency(int _owner)
	{
		owner = _owner;
	}

	public override byte[] Serialise()
	{
		return (new byte[1] { (byte)owner });
	}

	public override void Deserialise(byte[] data)
	{
		owner = data[0];
	}
}
