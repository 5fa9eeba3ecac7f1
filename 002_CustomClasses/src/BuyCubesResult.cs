using System.Collections.Generic;

public class BuyCubesResult
{
    public readonly uint[] balance;
    public readonly Dictionary<uint, uint> newTotal;

    public BuyCubesResult(uint[] balance, Dictionary<uint, uint> newTotal)
    {
        this.balance = balance;
        this.newTotal = newTotal;
    }
}
