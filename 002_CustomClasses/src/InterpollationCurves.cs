using UnityEngine;

/// <summary>
/// Shapes a value against its maximum into a 0-1 factor along one of the InterpollationCurve
/// curves (e.g. how drive torque falls as speed nears the top speed).
/// </summary>
public static class InterpollationCurves
{
	public static float GetCurve(float value, float max, InterpollationCurve curve)
	{
		float t = max > 0f ? Mathf.Clamp01(value / max) : 1f;
		switch (curve)
		{
			case InterpollationCurve.InverseLinear:
				return 1f - t;
			case InterpollationCurve.InverseSine:
				return Mathf.Cos(t * Mathf.PI * 0.5f);
			case InterpollationCurve.InverseSquare:
				return 1f - t * t;
			case InterpollationCurve.SharpInverseSquare:
				return (1f - t) * (1f - t);
			case InterpollationCurve.Square:
				return t * t;
			case InterpollationCurve.FastIncrease:
				return Mathf.Sin(t * Mathf.PI * 0.5f);
			default:
				return t;
		}
	}
}
