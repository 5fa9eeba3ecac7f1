/*
 * Carries a player name as a network dependency, written as a four-byte length followed by ASCII
 * bytes and read back in that order.
 */
using System;
using System.IO;
using System.Text;

[Obsolete("This is not used")]
sealed class PlayerNameDependency : NetworkEvents.NetworkDependency
{
    public string name;

    public PlayerNameDependency(string _name)
    {
        name = _name;
    }

    public PlayerNameDependency(byte[] data) : base(data)
    {
    }

    public override byte[] Serialise()
    {
        using (MemoryStream mem = new MemoryStream())
        {
            mem.Write(BitConverter.GetBytes(name.Length), 0, 4);
            // ASCII gives one byte per character, so name.Length equals the byte count; "Bob"
            // serialises to 7 bytes. Characters outside ASCII are stored as '?'.
            mem.Write(Encoding.ASCII.GetBytes(name), 0, name.Length);
            return mem.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (MemoryStream mem = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(mem))
            {
                int nameLen = reader.ReadInt32();
                name = Encoding.ASCII.GetString(reader.ReadBytes(nameLen));
            }
        }
    }
}
