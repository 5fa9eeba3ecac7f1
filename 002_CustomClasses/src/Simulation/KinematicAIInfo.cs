using System;

namespace Simulation
{
	/// <summary>
	/// Serializable setting; speedScale multiplies the steering max speed per step.
	/// </summary>
	[Serializable]
	public sealed class KinematicAIInfo
	{
		public float speedScale = 0.25f;
	}
}
