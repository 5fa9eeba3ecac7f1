/*
 * Replay event that feeds a recorded network time back in: Play submits the stored double to the
 * injected NetworkTime, and the value is stored as an 8-byte double.
 */
using System.IO;
using Simulation;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(59065)]
    internal class ReplaySetNetworkTimeEvent : ReplayEvent
    {
        [Inject(true)]
        public global::Simulation.NetworkTime netTime { private get; set; }

        private double _networkTimeValue;

        public ReplaySetNetworkTimeEvent(double networkTimeValue)
        {
            this._networkTimeValue = networkTimeValue;
        }

        public override void Play()
        {
            netTime.Submit(_networkTimeValue);
        }


        protected override void Deserialize(BinaryReader reader)
        {
            _networkTimeValue = reader.ReadDouble();
        }

        protected override void Serialize(BinaryWriter writer)
        {
            writer.Write(_networkTimeValue);
        }
    }
}
