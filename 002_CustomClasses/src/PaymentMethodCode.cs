public enum PaymentMethodCode
{
    SUPERREWARDS,
    PAYPAL
}
