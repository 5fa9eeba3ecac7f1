/*
 * Wraps a list of premium pack entries in one object.
 */
using System.Collections.Generic;

class PremiumInfoResponse
{
    public List<PremiumPackData> packs;
}
