namespace Simulation
{
    internal sealed class NanoBeamHitsTowerClientCommand : NanoBeamHitsClientCommand
    {
        protected override TargetType targetType
        {
            get { return TargetType.FusionTower; }
        }
    }
}
