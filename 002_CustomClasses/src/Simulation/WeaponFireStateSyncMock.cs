/*
 * No-op implementation of IWeaponFireStateSync. Every damage, nano damage and heal report is
 * accepted and ignored, and so is every fire response.
 */
namespace Simulation
{
	class WeaponFireStateSyncMock : IWeaponFireStateSync
	{
		public void DamageReportedToServer(WeaponFireDependency dependency, TargetType targetType)
		{}

		public void NanoDamageReportedToServer(BeamHitsDependency dependency, TargetType targetType)
		{}

		public void NanoHealReportedToServer(BeamHitsDependency dependency, TargetType targetType)
		{}

		public void ReceivedFireResponse(DestroyCubeDependency dependency, TargetType targetType)
		{}

		public void ReceivedNanoFireResponse(BeamHitsDependency dependency, TargetType targetType)
		{}

		public void ReceivedNanoHealResponse(BeamHitsDependency dependency, TargetType targetType)
		{}
	}
}
