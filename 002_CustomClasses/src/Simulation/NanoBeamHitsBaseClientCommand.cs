namespace Simulation
{
    internal sealed class NanoBeamHitsBaseClientCommand : NanoBeamHitsClientCommand
    {
        protected override TargetType targetType
        {
            get { return TargetType.TeamBase; }
        }
    }
}
