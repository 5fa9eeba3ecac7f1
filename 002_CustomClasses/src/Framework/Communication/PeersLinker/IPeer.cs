namespace Framework.Communication.PeersLinker
{
    /// <summary>
    /// A component the peers linker introduces to the other peers of its object.
    /// </summary>
    public interface IPeer
    {
    }
}
