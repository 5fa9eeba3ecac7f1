/// <summary>
/// Robot classes where unknown is -1, Gunbed is 0, and each later member counts up by one, so
/// PlasmaDrone is 1 and MegabotGround is 45; inserting or reordering members shifts every later
/// number.
/// </summary>
public enum RobotClass
{
    unknown = -1,
    Gunbed = 0,
    PlasmaDrone,
    PlasmaBomber,
    PlasmaHover,
    PlasmaCruiser,
    RailDrone,
    RailFlier,
    RailHover,
    RailCruiser,
    Scout,
    SMGDrone,
    Interceptor,
    SMGHover,
    SMGCruiser,
    PlasmaWalker,
    RailWalker,
    SMGWalker,
    NanoWalker,
    NanoCruiser,
    NanoDrone,
    NanoFlier,
    NanoHover,
    NanoTank,
    TeslaWalker,
    TeslaCruiser,
    TeslaDrone,
    TeslaFlier,
    TeslaHover,
    TeslaTank,
    ScoutWalker,
    ScoutCruiser,
    ScoutDrone,
    ScoutFlier,
    ScoutHover,
    ScoutTank,
    SMGTank,
    PlasmaTank,
    RailTank,
    ScoutRotor,
    SMGRotor,
    PlasmaRotor,
    RailRotor,
    NanoRotor,
    TeslaRotor,
    MegabotFlier,
    MegabotGround
}
