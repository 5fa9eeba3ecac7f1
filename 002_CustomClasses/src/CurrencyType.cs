/// <summary>
/// Explicit values 0–2. SC, the default, is 0.
/// </summary>
public enum CurrencyType : int
{
    SC = 0,
    HC = 1,
    SellSC = 2,
}
