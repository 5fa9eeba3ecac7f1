/*
 * Web service result codes: zero is success and one is not premium.
 */
namespace Services.Web
{
    enum ErrorType
    {
        SUCCESS = 0,
        NOT_PREMIUM = 1,
    }
}
