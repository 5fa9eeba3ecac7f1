/*
 * Payload for the input-instantiation event that carries no data: it serialises to an empty array
 * and reads nothing back.
 */
using NetworkEvents;



internal sealed class InstantiatePlayerInputDependency : NetworkDependency
{
    public InstantiatePlayerInputDependency(byte[] data) : base(data)
    {
    }

    public InstantiatePlayerInputDependency()
    {
    }

    public override byte[] Serialise()
    {
        return new byte[0];
    }

    public override void Deserialise(byte[] data)
    {
    }
}
