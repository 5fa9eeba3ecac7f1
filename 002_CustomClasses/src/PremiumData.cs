/*
 * Holds premium time, the pack list and bonus values. The time fields start at MaxValue, and the
 * nullable ints may stay unset.
 */
using System;
using System.Collections.Generic;

sealed class PremiumData
{
    public TimeSpan premiumTimeLeft = TimeSpan.MaxValue;
    public DateTime premiumLoadTime = DateTime.MaxValue;
    public List<PremiumPackData> premiumPackData;
    public int? premiumPercBonus;
    public int? premiumPercBonusOtherPlayers;
    public int? limitForNonPremiumPlayers;
}
