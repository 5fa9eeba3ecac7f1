/*
 * A component that is told when an alignment rectifier starts and when it ends.
 */
using Framework.ES;

namespace Simulation
{
    interface IAlignmentRectifierPausable : IComponent
    {
        void AlignmentRectifierStarted();
        void AlignmentRectifierEnded();
    }
}
