/*
 * Pairs an array of balance values with a new premium time.
 */
using System;

class PremiumPurchaseResponse
{
    public uint[] newBalance;
    public TimeSpan newTime;
}
