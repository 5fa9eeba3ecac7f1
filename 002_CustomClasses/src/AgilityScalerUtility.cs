/*
 * Keeps a force scalar between 0 and 1 that ramps linearly with held time. ApplyLinearSpinUp adds
 * frame time to heldTime and ApplyLinearSpinDown removes it; both clamp heldTime to [0,
 * spinUpMaxTime] and set forceScalar to heldTime divided by spinUpMaxTime. With a 2 s spin-up, 0.5
 * s of holding gives 0.25.
 */
using UnityEngine;

internal class AgilityScalerUtility
{
	internal float spinUpBeginTime;

	internal float spinUpMaxTime;

	internal float forceScalar;

	internal float heldTime;

	internal float agilityFloorKg;

	internal float agilityCeilingKg;

	public AgilityScalerUtility(float totalSpinUpTime)
	{
		InitiateSpinUp(totalSpinUpTime);
	}

	public void InitiateSpinUp(float totalSpinUpTime)
	{
		forceScalar = 0f;
		heldTime = 0f;
		spinUpMaxTime = totalSpinUpTime;
	}

	public void ResetSpinUp()
	{
		forceScalar = 0f;
		heldTime = 0f;
	}

	public void ApplyLinearSpinUp(float deltaTime)
	{
		if (forceScalar != 1f)
		{
			if (heldTime < spinUpMaxTime)
			{
				heldTime += deltaTime;
				heldTime = Mathf.Clamp(heldTime, 0f, spinUpMaxTime);
			}
			forceScalar = Mathf.Clamp(heldTime / spinUpMaxTime, 0f, 1f);
		}
	}

	public void ApplyLinearSpinDown(float deltaTime)
	{
		if (forceScalar != 0f)
		{
			if (heldTime > 0f)
			{
				heldTime -= deltaTime;
				heldTime = Mathf.Clamp(heldTime, 0f, spinUpMaxTime);
			}
			forceScalar = Mathf.Clamp(heldTime / spinUpMaxTime, 0f, 1f);
		}
	}
}
