/*
 * Payload-free replay event whose playback builds an OnSelfDestructClientCommand through the
 * injected command factory and executes it at once; nothing is written to or read from the stream.
 */
using System.IO;
using Simulation;
using Svelto.Command;
using Svelto.IoC;

namespace CustomClasses.ReplaySystem.Events
{
    [ReplayEventDescriptor(5)]
    internal class LocalSelfDestructEvent : ReplayEvent
    {
        [Inject(true)] private ICommandFactory commandFactory { get; set; }

        public override void Play()
        {
            var cmd = commandFactory.Build<OnSelfDestructClientCommand>();
            cmd.Execute();
        }
        
        protected override void Deserialize(BinaryReader reader) { }

        protected override void Serialize(BinaryWriter writer) { }
    }
}
