/// <summary>
/// Describes one premium pack by text, day count, price and number.
/// </summary>
sealed class PremiumPackData
{
    public string description;
    public uint days;
    public uint GCPrice;
    public uint number;
}
