/// <summary>
/// Groups robot classes by movement and weapon. IsMegabot and IsFlier are extension methods on
/// RobotClass; GetWeaponCategory is an ordinary static call. Each method is a fixed list of cases,
/// so a class missing from a list falls to false or NotAWeapon.
/// </summary>
internal static class RobotClassUtility
{
    /// <summary>
    /// Only the two megabot classes return true: ground and flier.
    /// </summary>
    internal static bool IsMegabot(this RobotClass robotClass)
    {
        return robotClass == RobotClass.MegabotGround || robotClass == RobotClass.MegabotFlier;
    }

    /// <summary>
    /// Drone, flier, bomber, interceptor and rotor classes count, plus MegabotFlier; hover,
    /// cruiser, walker and tank classes and MegabotGround return false. For example,
    /// IsFlier(RobotClass.RailRotor) is true and IsFlier(RobotClass.RailTank) is false.
    /// </summary>
    internal static bool IsFlier(this RobotClass robotClass)
    {
        switch (robotClass)
        {
            case RobotClass.PlasmaDrone:
            case RobotClass.PlasmaBomber:
            case RobotClass.RailDrone:
            case RobotClass.RailFlier:
            case RobotClass.SMGDrone:
            case RobotClass.Interceptor:
            case RobotClass.NanoDrone:
            case RobotClass.NanoFlier:
            case RobotClass.TeslaDrone:
            case RobotClass.TeslaFlier:
            case RobotClass.ScoutDrone:
            case RobotClass.ScoutFlier:
            case RobotClass.ScoutRotor:
            case RobotClass.SMGRotor:
            case RobotClass.PlasmaRotor:
            case RobotClass.RailRotor:
            case RobotClass.NanoRotor:
            case RobotClass.TeslaRotor:
            case RobotClass.MegabotFlier:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Maps each class to the weapon in its name; Gunbed, Interceptor and both megabot classes
    /// share the SMG group's LaserCannon. For example, TeslaRotor gives TeslaRam, and any unlisted
    /// value gives NotAWeapon.
    /// </summary>
    internal static WeaponCategory GetWeaponCategory(RobotClass robotClass)
    {
        switch (robotClass)
        {
            case RobotClass.Gunbed:
            case RobotClass.SMGDrone:
            case RobotClass.Interceptor:
            case RobotClass.SMGHover:
            case RobotClass.SMGCruiser:
            case RobotClass.SMGWalker:
            case RobotClass.SMGTank:
            case RobotClass.SMGRotor:
            case RobotClass.MegabotFlier:
            case RobotClass.MegabotGround:
                return WeaponCategory.LaserCannon;
            case RobotClass.PlasmaDrone:
            case RobotClass.PlasmaBomber:
            case RobotClass.PlasmaHover:
            case RobotClass.PlasmaCruiser:
            case RobotClass.PlasmaWalker:
            case RobotClass.PlasmaTank:
            case RobotClass.PlasmaRotor:
                return WeaponCategory.PlasmaCannon;
            case RobotClass.RailDrone:
            case RobotClass.RailFlier:
            case RobotClass.RailHover:
            case RobotClass.RailCruiser:
            case RobotClass.RailWalker:
            case RobotClass.RailTank:
            case RobotClass.RailRotor:
                return WeaponCategory.RailGun;
            case RobotClass.NanoWalker:
            case RobotClass.NanoCruiser:
            case RobotClass.NanoDrone:
            case RobotClass.NanoFlier:
            case RobotClass.NanoHover:
            case RobotClass.NanoTank:
            case RobotClass.NanoRotor:
                return WeaponCategory.NanoBeam;
            case RobotClass.TeslaWalker:
            case RobotClass.TeslaCruiser:
            case RobotClass.TeslaDrone:
            case RobotClass.TeslaFlier:
            case RobotClass.TeslaHover:
            case RobotClass.TeslaTank:
            case RobotClass.TeslaRotor:
                return WeaponCategory.TeslaRam;

            default:
                return WeaponCategory.NotAWeapon;
        }
    }
}
