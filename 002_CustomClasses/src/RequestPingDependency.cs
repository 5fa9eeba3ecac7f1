using UnityEngine;
using System.IO;
using CustomClasses.ReadWrite;

internal sealed class RequestPingDependency : NetworkEvents.NetworkDependency
{
    /// <summary>
    /// Timestamp from when the request was made
    /// </summary>
    public float  timeStamp;
    /// <summary>
    /// The playerId of the client who made the request
    /// </summary>
    public int    playerId;
    /// <summary>
    /// The MachineId of the client who made the request
    /// </summary>
    public int requester;

    /// <summary>
    /// Fills the fields from received bytes through the base constructor.
    /// </summary>
    public RequestPingDependency(byte [] data) : base (data) { }

    /// <summary>
    /// requester is not set here; it stays 0 unless assigned before Serialise.
    /// </summary>
    public RequestPingDependency(float _time, int _playerId)
    {
        timeStamp = _time;
        playerId  = _playerId;
    }

    public override byte[] Serialise()
    {
        using (var dataStream = new MemoryStream())
        using (var writer = new BinaryWriter(dataStream))
        {
            // The layout is 6 bytes: a player byte, a requester byte and a 4-byte float. Ids are
            // cast to byte, so 300 is sent as 44. Deserialise must read in this order.
            writer.Write((byte)playerId);
            writer.Write((byte)requester);
            writer.Write(timeStamp);

            return dataStream.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (var dataStream = new FastBinaryReader(data))
        {
            playerId  = dataStream.ReadByte();
            requester = dataStream.ReadByte();
            timeStamp = dataStream.ReadSingle();
        }
    }
}
