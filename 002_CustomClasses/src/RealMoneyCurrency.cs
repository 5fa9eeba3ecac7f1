/// <summary>
/// Six currencies, from USD at zero to PLN at five, in declaration order.
/// </summary>
public enum RealMoneyCurrency
{
    USD,
    GBP,
    EUR,
    RUB,
    YEN,
    PLN
}
