using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Reads one part of the income scales, which are loaded once and shared by the readers.
/// </summary>
internal abstract class GetIncomeScalesRequest<TResult> : CachedWebServicesStaticRequest<TResult>
{
    protected GetIncomeScalesRequest(StringCode errorCode) : base(errorCode) { }

    protected override byte OperationCode => (byte)ClientMasterOperations.GET_INCOME_SCALES;

    protected override bool isCached => CacheDTO.incomeScales != null;

    protected override void StoreInCache(Dictionary<string, Hashtable> data)
    {
        CacheDTO.incomeScales = new Dictionary<string, Hashtable>(data);
    }
}
