/*
 * Pairs each kind of report sent to the server (weapon damage, nano heal, nano damage) with a call
 * for its response, and every call also gets the target type. The weapon damage response arrives
 * as DestroyCubeDependency, while the nano reports and responses use BeamHitsDependency.
 */
using UnityEngine;

namespace Simulation
{
    interface IWeaponFireStateSync
    {
        void DamageReportedToServer(WeaponFireDependency dependency, TargetType targetType);
        void ReceivedFireResponse(DestroyCubeDependency dependency, TargetType targetType);
        void NanoHealReportedToServer(BeamHitsDependency dependency, TargetType targetType);
        void ReceivedNanoHealResponse(BeamHitsDependency dependency, TargetType targetType);
        void NanoDamageReportedToServer(BeamHitsDependency dependency, TargetType targetType);
        void ReceivedNanoFireResponse(BeamHitsDependency dependency, TargetType targetType);
    }
}
