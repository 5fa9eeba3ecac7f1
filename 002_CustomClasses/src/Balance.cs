/// <summary>
/// Holds an item's price in soft and hard currency plus three flags; the two-argument constructor
/// leaves the item visible, not nonPurchasableWithGC and sellable, while the five-argument one sets
/// every field from its arguments.
/// </summary>
public struct Balance
{
    public uint softCurrency;
    public uint hardCurrency;
    public bool hidden;
    public bool nonPurchasableWithGC;
    public bool canBeSold;
    
    public Balance(uint soft, uint hard)
    {
        this.softCurrency = soft;
        this.hardCurrency = hard;
        this.hidden = false;
        this.nonPurchasableWithGC = false;
        this.canBeSold = true;
    }
    
    public Balance(uint soft, uint hard, bool h, bool _nonPurchasableWithGC, bool _canBeSold)
    {
        this.softCurrency = soft;
        this.hardCurrency = hard;
        this.hidden = h;
        this.nonPurchasableWithGC = _nonPurchasableWithGC;
        this.canBeSold = _canBeSold;
    }
}
