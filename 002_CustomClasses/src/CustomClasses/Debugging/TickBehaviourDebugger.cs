/*
 * Declares an empty internal TickBehaviourDebugger class in the CustomClasses.Debugging namespace.
 */
using CustomClasses.Debugging;

namespace CustomClasses.Debugging
{
    internal class TickBehaviourDebugger
    {

    }
}
