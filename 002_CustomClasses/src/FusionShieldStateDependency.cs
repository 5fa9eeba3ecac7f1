/*
 * Carries one enabled flag per team as a network payload. Serialise writes NUM_TEAMS booleans in
 * team order, and Deserialise reads the same count back in the same order into the enabled array.
 */
using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;
using UnityEngine;

internal sealed class FusionShieldStateDependency : NetworkDependency
{
    public const int NUM_TEAMS = 2;
    /// <summary>
    /// The field initializer runs before the base constructor in C#, so this array already exists
    /// when base(data) runs.
    /// </summary>
    public bool[] enabled = new bool[NUM_TEAMS];

    public FusionShieldStateDependency(byte[] data) : base(data) { }
    /// <summary>
    /// _enabled needs at least NUM_TEAMS entries; any extra entries are ignored.
    /// </summary>
    public FusionShieldStateDependency(bool[] _enabled) { for (int i = 0; i < NUM_TEAMS; ++i) { enabled[i] = _enabled[i]; } }
    public FusionShieldStateDependency(bool _enabledBoth) { for (int i = 0; i < NUM_TEAMS; ++i) { enabled[i] = _enabledBoth; } }



    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        using (   BinaryWriter writer = new BinaryWriter(ms))
        {
            for (int i = 0; i < NUM_TEAMS; ++i)
                writer.Write(enabled[i]);

            return ms.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            for (int i = 0; i < NUM_TEAMS; ++i)
                enabled[i] = reader.ReadBoolean();
        }
    }
}
