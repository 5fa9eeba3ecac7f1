namespace NetworkEvents
{
    /// <summary>
    /// The payload of a network event. A bare one carries no data; subclasses write their fields
    /// in Serialise and read them back in Deserialise, which the byte[] constructor calls.
    /// </summary>
    public class NetworkDependency
    {
        /// <summary>
        /// The player the event came from, set by the event manager on receipt.
        /// </summary>
        public int senderId;

        public NetworkDependency()
        {
        }

        public NetworkDependency(byte[] data)
        {
            Deserialise(data);
        }

        public virtual byte[] Serialise()
        {
            return new byte[0];
        }

        public virtual void Deserialise(byte[] data)
        {
        }
    }
}
