/*
 * Network dependency that holds the match target score, read from the data as a 24-bit unsigned
 * value, so 0 to 16,777,215.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    sealed class TargetScoreDependency : NetworkEvents.NetworkDependency
    {
        internal uint targetScore;

        public TargetScoreDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (var r = new FastBinaryReader(data))
            {
                targetScore = r.ReadUInt24();
            }
        }
    }
}
