/*
 * Plain data holder for a serial key reply, with a promo id and a value.
 */
using PlayerIOClient;

namespace Svelto.ServiceLayer
{
    internal class ApplySerialKeyAnswer
    {
        public string promoID;
        public float value;
    }
}
