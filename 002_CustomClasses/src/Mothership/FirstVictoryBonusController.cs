/*
 * Clears the garage's current-slot reward flag when the first victory is awarded, then raises
 * OnBonusAwarded.
 */
using System;
using Svelto.IoC;

namespace Mothership
{
	internal sealed class FirstVictoryBonusController
	{
		[Inject(Optional = true)]
		internal GaragePresenter garage { private get; set; }

		public event Action OnBonusAwarded = delegate {};

		public void OnFirstVictoryAwarded()
		{
			garage.CurrentSlotRewardState = false;
			OnBonusAwarded();
		}
	}
}
