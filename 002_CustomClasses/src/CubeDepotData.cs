/*
 * Loads the depot price catalogue and the sell scale through two separate service requests sent at
 * injection time, and answers price and visibility queries from the catalogue. Whichever response
 * arrives second triggers LoadCatalog, which marks the data loaded and runs every callback queued
 * through RunWhenCatalogLoaded; callbacks registered after that run immediately.
 */
using Mothership;
using Svelto.IoC;
using Svelto.ServiceLayer;
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class CubeDepotData : IInitialize, ICubeDepotData {
  [Inject(true)]
  public IServiceRequestFactory serviceFactory { private get; set; }

  /// <summary>
  /// Null until the sell data response arrives; reading sellScale before then throws
  /// InvalidOperationException.
  /// </summary>
  private float? _sellScale;
  public float sellScale {
    get {
      return _sellScale.Value;
    }
  }
  Dictionary<CubeTypeID, Balance> depotCatalogue;
  bool _dataLoaded;
  bool _catalogLoaded;

  /// <summary>
  /// Write-only hook: runs the action now if both loads have finished, otherwise queues it for
  /// LoadCatalog.
  /// </summary>
  public Action RunWhenCatalogLoaded {
    set {
      if (_dataLoaded) {
        value();
      }
      else {
        _runWhenCatalogLoaded += value;
      }
    }
  }

  private Action _runWhenCatalogLoaded = delegate { };

  public void OnDependenciesInjected() {
    depotCatalogue = new Dictionary<CubeTypeID, Balance>();
    var request = serviceFactory.Create<ILoadCubeCatalogRequest>();
    ServiceAnswer<LoadCubeCatalogResult> answer;
    answer = new ServiceAnswer<LoadCubeCatalogResult>(OnLoadCatalogResponse, OnLoadFailed);
    request.SetAnswer(answer);
    request.Execute();

    var sellDataRequest = serviceFactory.Create<ILoadIncomeScalesSellDataRequest>();
    ServiceAnswer<IncomeScalesSellDataResponse> sellDataAnswer;
    sellDataAnswer = new ServiceAnswer<IncomeScalesSellDataResponse>(OnLoadSellDataResponse, OnLoadFailed);
    sellDataRequest.SetAnswer(sellDataAnswer);
    sellDataRequest.Execute();
  }

  void OnLoadCatalogResponse(LoadCubeCatalogResult result) {
    depotCatalogue = result.catalog;
    _catalogLoaded = true;
    if (_sellScale != null) {
      LoadCatalog();
    }
  }

  void OnLoadSellDataResponse(IncomeScalesSellDataResponse response) {
    _sellScale = response.depotSellScale;

    if (_catalogLoaded) {
      LoadCatalog();
    }
  }

  /// <summary>
  /// _dataLoaded is set before the queue runs, so actions registered by a queued callback run
  /// immediately instead of being lost when the queue is replaced.
  /// </summary>
  void LoadCatalog() {
    _dataLoaded = true;
    _runWhenCatalogLoaded();
    //clear the action so it doesn't run twice if reloaded
    _runWhenCatalogLoaded = delegate() {
      //needs a dummy empty delegate to not crash on load without a listener.
    };
  }

  void OnLoadFailed(ServiceBehaviour behaviour) {
    ErrorWindow.ShowStandardErrorWindow(behaviour);
  }

  #region Get Information from Depot Data Catalogue
  /// <summary>
  /// Throws KeyNotFoundException for a type absent from the catalogue; IsCubeInDepot checks
  /// presence and the hidden flag.
  /// </summary>
  public Balance GetDepotData(CubeTypeID type) {
    return depotCatalogue[type];
  }

  public bool IsCubeInDepot(CubeTypeID type) {
    if (depotCatalogue.ContainsKey(type)) {
      if (!depotCatalogue[type].hidden) {
        return true;
      }
    }
    return false;
  }
  #endregion
}
