/*
 * Network payload pairing player ids with clock-cycle float values as two parallel lists.
 * Serialise writes a one-byte count, then a one-byte id and a four-byte float for each player, and
 * Deserialise reads them back in the same order to rebuild both lists.
 */
using CustomClasses.ReadWrite;
using System.Collections.Generic;
using System.IO;

internal sealed class AwardedClockCyclesPerPlayerListDependency : NetworkEvents.NetworkDependency
{
    public List<int> awardedPlayers;
    public List<float> clockCyclesPerPlayer;

    public AwardedClockCyclesPerPlayerListDependency(List<int> _awardedPlayers, List<float> _clockCyclesPerPlayer)
    {
        awardedPlayers = _awardedPlayers;
        clockCyclesPerPlayer = _clockCyclesPerPlayer;
    }

    public AwardedClockCyclesPerPlayerListDependency(byte[] data) : base(data)
    {
    }

    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                // The count is stored in one byte, so more than 255 players, or any id outside
                // 0–255, makes Convert.ToByte throw OverflowException.
                w.Write(System.Convert.ToByte(awardedPlayers.Count));
                if (awardedPlayers.Count > 0)
                {
                    // clockCyclesPerPlayer needs at least as many entries as awardedPlayers; two
                    // players produce 1 + 2 × (1 + 4) = 11 bytes.
                    for (int i = 0; i < awardedPlayers.Count; i++)
                    {
                        w.Write(System.Convert.ToByte(awardedPlayers[i]));
                        w.Write(clockCyclesPerPlayer[i]);
                    }
                }

                return ms.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (var r = new FastBinaryReader(data))
        {
            int count = System.Convert.ToInt32(r.ReadByte());
            // A zero count leaves both lists unassigned, so they keep whatever value they already
            // held.
            if (count > 0)
            {
                awardedPlayers = new List<int>(count);
                clockCyclesPerPlayer = new List<float>(count);

                for (int i = 0; i < count; i++)
                {
                    awardedPlayers.Add(System.Convert.ToInt32(r.ReadByte()));
                    clockCyclesPerPlayer.Add(r.ReadSingle());
                }
            }
        }
    }
}
