using System;

/// <summary>
/// Random numbers shaped for weapon spread and debris.
/// </summary>
public static class MathUtility
{
	/// <summary>
	/// A standard normal sample (mean 0, deviation 1), by the Box-Muller method.
	/// </summary>
	public static float RandomGausianDistribution()
	{
		float u1 = 1f - UnityEngine.Random.value;
		float u2 = UnityEngine.Random.value;
		return (float)(Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2));
	}

	/// <summary>
	/// A random angle in degrees, from 0 up to 360, for turning a spread about the aim.
	/// </summary>
	public static float RandomRotation()
	{
		return UnityEngine.Random.Range(0f, 360f);
	}
}
