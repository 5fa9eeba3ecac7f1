/*
 * Plain data holder grouping a uint-to-uint dictionary, a Balance and two uint counters.
 */
using System.Collections.Generic;

namespace Services
{
    sealed class ExchangeTpServiceData
    {
        public Dictionary<uint, uint> techPointBalance;
        public Balance balance;
        public uint tpExchanged;
        public uint gcSpent;
    }
}
