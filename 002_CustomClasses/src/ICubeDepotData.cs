/*
 * Exposes per-cube-type depot Balance, depot membership, a sell scale and a write-only
 * catalog-loaded callback.
 */
using System;

public interface ICubeDepotData
{
    Action RunWhenCatalogLoaded { set; }

    float sellScale { get; }

    Balance GetDepotData(CubeTypeID type);

    bool IsCubeInDepot(CubeTypeID type);
}
