/*
 * Bonus categories, from None at zero through cube destruction, kills, heals, scouting and
 * spotting, numbered in declaration order.
 */
namespace Simulation
{
    enum BonusType
    {
        None,
        DestroyedCubes,
        DestroyedCubesInProtection,
        DestroyedCubesDefendingTheBase,
        Kill,
        KillAssist,
        HealCubes,
        HealAssist,
        DestroyedProtoniumCubes,
        Scout,
        Spot,
    }
}
