/*
 * Carries a team base's progress over the network as three bytes: the team number, then the
 * current and maximum progress, each packed into one byte. TeamBaseTrigger holds bounds and an
 * active flag, and TeamProgressStats is a plain pair of progress values.
 */
using CustomClasses;
using System.IO;
using System.Linq;
using UnityEngine;

internal sealed class TeamBaseStateDependency : NetworkEvents.NetworkDependency
{
    public int team;
    public float currentProgress;
    public float maxProgress;

    public TeamBaseStateDependency(byte[] data) : base(data) { }

    public TeamBaseStateDependency(int _team, float _currentProgress, float _maxProgress) : base()
    {
        team = _team;
        currentProgress = _currentProgress;
        maxProgress = _maxProgress;
    }

    public override byte[] Serialise()
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter binaryWriter = new BinaryWriter(stream))
        {
            // The team is cast to a byte, so only teams 0 to 255 survive the round trip.
            binaryWriter.Write((byte)team);
            // Each float is squeezed into one byte, so the values read back are approximations of
            // the values written.
            binaryWriter.Write(DataCompressor.CompressFloatAsByte(currentProgress, DataCompressor.CompressionType.NumberBaseSegments));
            binaryWriter.Write(DataCompressor.CompressFloatAsByte(maxProgress, DataCompressor.CompressionType.NumberBaseSegments));

            return stream.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (CustomClasses.ReadWrite.FastBinaryReader dataReader = new CustomClasses.ReadWrite.FastBinaryReader(data))
        {
            // Bytes are read back in the same order Serialise writes them: team, current progress,
            // then maximum progress.
            team = dataReader.ReadByte();
            currentProgress = DataCompressor.DecompressFloatAsByte(dataReader.ReadByte(), DataCompressor.CompressionType.NumberBaseSegments);
            maxProgress = DataCompressor.DecompressFloatAsByte(dataReader.ReadByte(), DataCompressor.CompressionType.NumberBaseSegments);
        }
    }
}

internal class TeamBaseTrigger
{
    public Vector3[] minMax;
    public bool isActive = true;
}

public struct TeamProgressStats
{
    public float currentProgress;
    public float maxProgress;

    public TeamProgressStats(float _currentProgress, float _maxProgress)
    {
        currentProgress = _currentProgress;
        maxProgress = _maxProgress;
    }
}
