/*
 * Computes the average weight per item for an item count, where early items count fully and later
 * ones count less.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class DiminishingReturnsScalar
{
	public DiminishingReturnsScalar()
	{
	}

	public DiminishingReturnsScalar(int numValidItems, int numItemsMinScale, float diminishingReturnsStart)
	{
		this.numValidItems = numValidItems;
		this.numItemsMinScale = numItemsMinScale;
		this.diminishingReturnsStart = diminishingReturnsStart;
	}

	public DiminishingReturnsScalar(int numValidItems, int numItemsMinScale, float diminishingReturnsStart, float diminishingReturnsScale)
		: this(numValidItems, numItemsMinScale, diminishingReturnsStart)
	{
		this.diminishingReturnsScale = diminishingReturnsScale;
	}

	/// <summary>
	/// Weights are 1 up to numValidItems, fall linearly from diminishingReturnsStart to
	/// diminishingReturnsScale up to numItemsMinScale, then stay at diminishingReturnsScale; the
	/// sum is divided by the count. With the defaults 4, 12 and 1 and a scale of 0, 8 items sum to
	/// 4 + 3 = 7, giving 0.875.
	/// </summary>
	public float CalculateDiminishingReturnsScale(int numItems)
	{
		// Zero returns 1 early, which avoids dividing by zero and leaves the cached value
		// unchanged.
		if (numItems == 0)
		{
			return 1f;
		}
		float num = 0f;
		if (numItems > numValidItems)
		{
			num += numValidItems;
			int num2 = numItemsMinScale - numValidItems;
			if (numItems > numItemsMinScale)
			{
				num += num2 * (diminishingReturnsStart - diminishingReturnsScale) * 0.5f + num2 * diminishingReturnsScale;
				int num3 = numItems - numItemsMinScale;
				num += num3 * diminishingReturnsScale;
			}
			else
			{
				int num3 = numItems - numValidItems;
				float t = (float)num3 / num2;
				float num4 = diminishingReturnsStart - t * (diminishingReturnsStart - diminishingReturnsScale);
				num += num3 * (diminishingReturnsStart - num4) * 0.5f + num3 * num4;
			}
		}
		else
		{
			num += numItems;
		}
		diminishingReturnsValue = num / numItems;
		return diminishingReturnsValue;
	}

	public float diminishingReturnsScale;

	public int numValidItems = 4;

	public int numItemsMinScale = 12;

	public float diminishingReturnsStart = 1f;

	[NonSerialized]
	public float diminishingReturnsValue = 1f;
}
