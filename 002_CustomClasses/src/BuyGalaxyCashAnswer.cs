public class BuyGalaxyCashAnswer
{
    public ulong orderID;
}
