/*
 * Recalculates the robot ranking through the injected IRobotRanking when executed.
 */
using Mothership;
using Svelto.Command;
using Svelto.IoC;

internal sealed class RobotLoadedCommand : ICommand
{
    [Inject(true)]
    internal IRobotRanking robotRanking
    {
        private get; set;
    }

    public void Execute()
    {
        robotRanking.CalculateRobotRanking();
    }
}
