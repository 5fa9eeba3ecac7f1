/*
 * Serializable holder of brake torque values for standstill and full speed.
 */
namespace Simulation
{
	[System.Serializable]
	public sealed class BrakeTorque
	{
		public float brakeTorqueStopped;

		public float brakeTorqueFullSpeed = 1f;

		public float fullSpeed = 10f;
	}
}
