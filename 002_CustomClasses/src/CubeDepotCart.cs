/*
 * Holds a buy cart and a sell cart of cube counts per type, prices them from depot data and the
 * wallet balance, and submits both in one server request. Callers amend quantities, usually after
 * ValidatePurchaseLimit has clamped them, then call ProcessCart, which checks affordability and
 * sell stock, packs each type's counts into one uint and sends them. The answer handler writes the
 * new balance and cube totals, reports analytics, clears both carts and raises OnPurchaseCube.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Mothership;
using Svelto.ServiceLayer;
using Svelto.IoC;

internal sealed class CubeDepotCart : IInitialize {
  [Inject(true)]
  public ICubeCatalog cubeCatalogue { private get; set; }

  [Inject(true)]
  public IWallet wallet { private get; set; }

  [Inject(true)]
  public ICubeDepotData depotData { private get; set; }

  [Inject(true)]
  public ICubeInventory cubeInventory { private get; set; }

  [Inject(true)]
  public IServiceRequestFactory serviceFactory { private get; set; }

  [Inject(true)]
  internal IGameObjectFactory gameObjectFactory { private get; set; }

  public Color totalColor;
  public Color cubeTotalColor;

  /// <summary>
  /// Keeps _currentBalance in step with the wallet and copies the sell scale once depot data has
  /// loaded; until then every sell price computes as 0.
  /// </summary>
  public void OnDependenciesInjected() {
    wallet.AddWalletChangedListener(OnWalletChange);
    depotData.RunWhenCatalogLoaded = delegate {
      _sellScale = depotData.sellScale;
    };
  }

  #region CartCubeHandling
  /// <summary>
  /// Starts with an empty handler so OnCubesBought can raise it with no subscribers.
  /// </summary>
  public event Action OnPurchaseCube = delegate() {
  };
  public IEnumerable<CubeTypeID> cartKeys {
    get {
      return _depotCart.Keys;
    }
  }

  public IEnumerable<CubeTypeID> sellCartKeys {
    get {
      return _depotSellCart.Keys;
    }
  }

  /// <summary>
  /// Buy cart, with separate SC and HC counts per type. Entries whose counts both reach zero are
  /// removed, so the keys list only types being bought.
  /// </summary>
  private Dictionary<CubeTypeID, DepotCartItem> _depotCart;
  /// <summary>
  /// Sell cart; only cubesBoughtWithSC is used, as the count to sell.
  /// </summary>
  private Dictionary<CubeTypeID, DepotCartItem> _depotSellCart;
  private Balance _currentBalance;
  public CubeDepotCart() {
    _currentBalance = new Balance();
    _depotCart = new Dictionary<CubeTypeID, DepotCartItem>();
    _depotSellCart = new Dictionary<CubeTypeID, DepotCartItem>();
  }

  void OnWalletChange(uint sc, uint hc) {
    _currentBalance = new Balance(sc, hc);
  }

  /// <summary>
  /// Changes how many cubes we will buy or sell.
  /// </summary>
  /// <param name="amount">How many cubes to add. Can be negative </param>
  /// <param name="currencyType"></param>
  public void AmmendCartCubes(CubeTypeID type, int amount, CurrencyType currencyType) {

    // A missing type gets an entry first, so a negative amount on an absent type creates one and
    // removes it again below.
    if (!IsCubeInCart(type)) {
      _depotCart.Add(type, new DepotCartItem());
    }
    var cubeCartItem = _depotCart[type];
    if (currencyType == CurrencyType.SC) {
      AmmendCubes(ref cubeCartItem.cubesBoughtWithSC, amount);
    }
    else {
      AmmendCubes(ref cubeCartItem.cubesBoughtWithHC, amount);
    }

    //remove malformed cart
    if (cubeCartItem.cubesBoughtWithSC == 0 &&
        cubeCartItem.cubesBoughtWithHC == 0) {
      _depotCart.Remove(type);
    }
  }

  /// <summary>
  /// Sell-side counterpart of AmmendCartCubes, clamped at zero and removed from the sell cart when
  /// the count reaches zero.
  /// </summary>
  public void AmmendCartSellCubes(CubeTypeID type, int amount) {
    if (!IsCubeInSellCart(type)) {
      _depotSellCart.Add(type, new DepotCartItem());
    }

    var cubeCartItem = _depotSellCart[type];
    AmmendSellCubes(ref cubeCartItem.cubesBoughtWithSC, amount);

    //remove malformed cart
    if (cubeCartItem.cubesBoughtWithSC == 0) {
      _depotSellCart.Remove(type);
    }
  }

  /// <summary>
  /// Ammends the cubes. Does bounds checks to substract protect to protect against
  /// negative values.
  /// </summary>
  /// <param name="originalAmount">Reference to value</param>
  /// <param name="amount">Amount. Can be negative.</param>
  private void AmmendCubes(ref uint originalAmount, int amount) {
    if (amount > 0) {
      originalAmount += (uint)amount;
    }
    else {
      // Clamp(amount, 0, amount) gives 0 for a negative sum and the sum otherwise, so removing
      // more than is held floors at zero: holding 3 and amending by -5 stores 0.
      amount = (int)originalAmount + amount;
      originalAmount = (uint)Mathf.Clamp(amount, 0, amount);
    }
  }

  /// <summary>
  /// The sell function for cubes
  /// </summary>
  /// <param name="originalAmount"></param>
  /// <param name="amount"></param>
  private void AmmendSellCubes(ref uint originalAmount, int amount) {
    if (amount > 0) {
      originalAmount += (uint)amount;
    }
    else {
      amount = (int)originalAmount + amount;
      originalAmount = (uint)Mathf.Clamp(amount, 0, amount);
    }
  }

  /// <summary>
  /// SellSC sums sell-cart counts; SC or HC sums the matching buy-cart column; any other currency
  /// type returns 0.
  /// </summary>
  public uint GetNumCubesOfType(CurrencyType currencyType) {
    uint numCubes = 0;
    if (currencyType == CurrencyType.SellSC) {
      foreach (DepotCartItem item in _depotSellCart.Values) {
        numCubes += item.cubesBoughtWithSC;
      }
      return numCubes;
    }

    foreach (DepotCartItem item in _depotCart.Values) {
      if (currencyType == CurrencyType.SC) {
        numCubes += item.cubesBoughtWithSC;
      }
      if (currencyType == CurrencyType.HC) {
        numCubes += item.cubesBoughtWithHC;
      }
    }
    return numCubes;
  }

  /// <summary>
  /// A type not in the cart yields a new DepotCartItem, so callers can read counts without checking
  /// IsCubeInCart first.
  /// </summary>
  public DepotCartItem GetDepotCartItem(CubeTypeID type) {
    if (IsCubeInCart(type)) {
      return _depotCart[type];
    }
    return new DepotCartItem();
  }

  public DepotCartItem GetSellDepotCartItem(CubeTypeID type) {
    if (IsCubeInSellCart(type)) {
      return _depotSellCart[type];
    }
    return new DepotCartItem();
  }

  /// <summary>
  /// Returns without sending, and without calling onSuccess, when both carts are empty, the cart is
  /// unaffordable or a sold type exceeds the cubes owned.
  /// </summary>
  public void ProcessCart(Action onSuccess) {
    //don't do anything if cubes would be empty!
    if ((_depotCart.Keys.Count <= 0 &&
        _depotSellCart.Keys.Count <= 0)) {
      return;
    }

    bool enoughSellCubesAvailable = true;
    //Check all cubes sold to assert whether user has enough cubes of that type to sell.
    foreach (CubeTypeID type in _depotSellCart.Keys) {
      // Passing 0 checks only that the inventory holds at least the count already queued to sell.
      if (!DoesUserHaveEnoughCubes(type, 0)) {
        enoughSellCubesAvailable = false;
        break;
      }
    }

    // Sell proceeds count toward the SC side, so SC purchases can exceed the SC balance.
    bool validCart = CanUserAffordCart() && enoughSellCubesAvailable;
    //If the user can buy and has enough cubes to sell...
    if (validCart) {
      //server api expects a formatted dictionary of what cubes will be added
      Dictionary<uint, uint> cubesToBuy = new Dictionary<uint, uint>();

      // A type in both carts must get a single entry, since Dictionary.Add throws on a duplicate
      // key.
      List<CubeTypeID> combinedCartKeys = new List<CubeTypeID>(_depotCart.Keys);
      foreach (CubeTypeID type in _depotSellCart.Keys) {
        if (!combinedCartKeys.Contains(type)) {
          combinedCartKeys.Add(type);
        }
      }

      foreach (CubeTypeID type in combinedCartKeys) {
        CubeTypeID typeCopy = type;
        uint amountPack = 0;

        //if we have a buy cart
        if (_depotCart.ContainsKey(typeCopy)) {
          amountPack |= CubeAmountPack(_depotCart[typeCopy]);
        }

        if (_depotSellCart.ContainsKey(typeCopy)) {
          // Packing: buy SC in bits 0-9, buy HC in bits 10-19, sell count from bit 20. Example:
          // buy 3 SC and 2 HC, sell 5 gives 3 | 2048 | 5242880 = 5244931. Each 10-bit field holds
          // up to 1023, above the 1000 cart cap.
          amountPack |= (_depotSellCart[typeCopy].cubesBoughtWithSC << 20);
        }

        cubesToBuy.Add(typeCopy.ID, amountPack);
      }

      //send buy cubes request
      RequestBuyCube(onSuccess, cubesToBuy);
    }
  }

  /// <summary>
  /// The loading dialog stored in _loadingIcon is destroyed by whichever answer handler runs.
  /// </summary>
  private void RequestBuyCube(Action onSuccess, Dictionary<uint, uint> cubesToBuy) {
    _loadingIcon = gameObjectFactory.Build("FadeInLoadingDialog");
    _loadingIcon.name = "BuyCubesLoadingScreen";
    _loadingIcon.SetActive(true);

    _loadingIcon.GetComponent<GenericLoadingScreen>().text = "Contacting the server";

    var buyCubeRequest = serviceFactory.Create<IBuyCubeRequest, Dictionary<uint, uint>>(cubesToBuy);
    ServiceAnswer<BuyCubesResult> answer;
    answer = new ServiceAnswer<BuyCubesResult>(result => {
      try {
        // balance[0] is taken as soft currency and balance[1] as hard, matching Balance(sc, hc) in
        // OnWalletChange.
        OnCubesBought(new Balance(result.balance[0], result.balance[1]), result.newTotal);
      }
      catch (System.Exception e) {
        Utility.Console.LogError("Uncaught error during buying " + e.Message);
        Utility.Console.LogError(e.StackTrace);
        var behaviour = new ServiceBehaviour(StringCode.SERIOUS_BUYING_ERROR);
        OnDataCorrupted(behaviour);
        return;
      }
      onSuccess();
    }, OnPurchaseFailed);

    buyCubeRequest.SetAnswer(answer);
    buyCubeRequest.Execute();
  }

  private uint CubeAmountPack(DepotCartItem cartItem) {
    return cartItem.cubesBoughtWithSC | (cartItem.cubesBoughtWithHC << 10);
  }

  /// <summary>
  /// What happens when the server returns from buying cubes
  /// Merge its results into our inventory and save
  /// </summary>
  private void OnCubesBought(Balance balance, Dictionary<uint, uint> newTotal) {
    GameObject.Destroy(_loadingIcon);
    wallet.SetBalance(balance);
    // Get the inventory and update each cube
    foreach (KeyValuePair<uint , uint> cube in newTotal) {
      cubeInventory.SetCubeTotal((CubeTypeID)cube.Key, cube.Value);
      // UpdateBI reads the carts, so it must run for each type before they are cleared below.
      UpdateBI(cube.Key);
    }

    _depotCart.Clear();
    _depotSellCart.Clear();
    OnPurchaseCube();
    AnalyticsEvent.BI_PurchaseCube();
  }

  private void OnPurchaseFailed(ServiceBehaviour behaviour) {
    OnPurchaseFailed(behaviour, "Retry");
  }
  private void OnPurchaseFailed(ServiceBehaviour behaviour, string buttonText) {
    GameObject.Destroy(_loadingIcon);
    ErrorWindow.ShowErrorWindow(new GenericErrorData(
            behaviour.errorTitle,
            behaviour.errorBody,
            buttonText,
            behaviour.alternativeText,
            delegate() {
              // Retry rebuilds the loading dialog before running the behaviour's main action, so a
              // later answer again has a dialog to destroy.
              _loadingIcon = gameObjectFactory.Build("FadeInLoadingDialog");
              _loadingIcon.name = "RetryBuyCubesLoadingScreen";
              _loadingIcon.SetActive(true);

              _loadingIcon.GetComponent<GenericLoadingScreen>().text = "Contacting the server";

              behaviour.MainBehaviour();
            },
            behaviour.Alternative
            ));
  }

  private void OnDataCorrupted(ServiceBehaviour behaviour) {
    GameObject.Destroy(_loadingIcon);
    ErrorWindow.ShowErrorWindow(new GenericErrorData(
            behaviour.errorTitle,
            behaviour.errorBody,
            "Quit",
            QuitManager.Quit));
  }

  /// <summary>
  /// Reports analytics for one returned type: buy counts per currency, HC spend as count times
  /// catalogue HC price, and sell proceeds at the current sell price. Types in neither cart report
  /// nothing.
  /// </summary>
  private void UpdateBI(uint key) {
    if (_depotCart.ContainsKey((CubeTypeID)key)) {
      var cell = _depotCart[(CubeTypeID)key];
      var cubeTypeData = cubeCatalogue.CubeTypeDataOf((CubeTypeID)key);
      var itemName = cubeTypeData.name;
      var catalogueBalance = depotData.GetDepotData((CubeTypeID)key);
      Balance hcCost = new Balance();
      hcCost.softCurrency = cell.cubesBoughtWithSC * catalogueBalance.softCurrency;
      hcCost.hardCurrency = cell.cubesBoughtWithHC * catalogueBalance.hardCurrency;

      if (cell.cubesBoughtWithSC != 0) {
        AnalyticsEvent.BI_PurchaseCubeSC(itemName, cell.cubesBoughtWithSC);
      }

      if (cell.cubesBoughtWithHC != 0) {
        AnalyticsEvent.BI_PurchaseCubeHC(itemName, cell.cubesBoughtWithHC, hcCost.hardCurrency);
      }
    }

    if (_depotSellCart.ContainsKey((CubeTypeID)key)) {
      var cell = _depotSellCart[(CubeTypeID)key];
      AnalyticsEvent.BI_SellCubes(GetCubeSellPrice((CubeTypeID)key) * cell.cubesBoughtWithSC);
    }
  }
  #endregion

  #region Get extra information for catalog
  public Balance GetCartBalance() {
    Balance cost = new Balance(0, 0);
    foreach (CubeTypeID type in _depotCart.Keys) {
      cost.softCurrency = cost.softCurrency + _depotCart[type].cubesBoughtWithSC * depotData.GetDepotData(type).softCurrency;
      cost.hardCurrency = cost.hardCurrency + _depotCart[type].cubesBoughtWithHC * depotData.GetDepotData(type).hardCurrency;
    }
    return cost;
  }

  public uint GetSellCartBalance() {
    var sellCost = 0u;
    foreach (CubeTypeID type in _depotSellCart.Keys) {
      sellCost += _depotSellCart[type].cubesBoughtWithSC * GetCubeSellPrice(type);
    }
    return sellCost;
  }

  private float _sellScale;

  /// <summary>
  /// Catalogue SC price times the sell scale, rounded up: 25 at scale 0.3 is 7.5, returned as 8.
  /// originalPrice gets the unscaled price.
  /// </summary>
  public uint GetCubeSellPrice(CubeTypeID type, out uint originalPrice) {
    var catalogueBalance = depotData.GetDepotData(type);
    originalPrice = catalogueBalance.softCurrency;
    //Perform the final sell calculations using floating point multiplication
    return (uint)Mathf.CeilToInt(originalPrice * _sellScale);
  }

  public uint GetCubeSellPrice(CubeTypeID type) {
    var catalogueBalance = depotData.GetDepotData(type);
    var sc = catalogueBalance.softCurrency;
    //Perform the final sell calculations using floating point multiplication
    return (uint)Mathf.CeilToInt(sc * _sellScale);
  }

  /// <summary>
  /// HC cost must be covered by the HC balance alone. Example: 100 SC held, 150 SC of purchases and
  /// 60 SC of sales compares 160 with 150, so the cart is affordable.
  /// </summary>
  public bool CanUserAffordCart() {
    Balance totalCartCost = new Balance(0, 0);
    Balance sellCost = new Balance(0, 0);

    foreach (KeyValuePair<CubeTypeID, DepotCartItem> item in _depotCart) {
      Balance catalogueBalance = depotData.GetDepotData(item.Key);
      totalCartCost.softCurrency += item.Value.cubesBoughtWithSC * catalogueBalance.softCurrency;
      totalCartCost.hardCurrency += item.Value.cubesBoughtWithHC * catalogueBalance.hardCurrency;
    }

    foreach (KeyValuePair<CubeTypeID, DepotCartItem> item in _depotSellCart) {
      sellCost.softCurrency += item.Value.cubesBoughtWithSC * GetCubeSellPrice(item.Key);
    }

    if (_currentBalance.softCurrency + sellCost.softCurrency < totalCartCost.softCurrency) {
      return false;
    }

    return !(_currentBalance.hardCurrency < totalCartCost.hardCurrency);
  }

  /// <summary>
  /// Lowers data.numberToAdd in place so the cart count for that currency stays at most 1000, then
  /// returns whether it does: 990 in the cart with 25 requested sets numberToAdd to 10. An absent
  /// sell type passes unchanged; an absent buy type is capped at 1000.
  /// </summary>
  public bool ValidatePurchaseLimit(AddCartButtonData data) {
    //check within bounds
    //############## Logic for keeping less than 1000 in cart #################
    //adding caps if the user tries to add more than 1k in the cart
    //add current cubes in cart to validate how many we're trying to buy
    CubeTypeID cubeType = data.cubeType;
    if (data.currencyType == CurrencyType.SellSC) {
      if (!_depotSellCart.ContainsKey(cubeType)) {
        return true;
      }
      uint existingCount = _depotSellCart[cubeType].cubesBoughtWithSC;
      if (existingCount + data.numberToAdd > 1000) {
        data.numberToAdd = 1000 - (int)existingCount;
      }
      return existingCount + data.numberToAdd <= 1000;
    }

    if (!_depotCart.ContainsKey(cubeType)) {
      if (data.numberToAdd > 1000) {
        data.numberToAdd = 1000;
      }
      return true;
    }

    // Any currency other than SC is checked against the HC count.
    uint existingCubeCount = _depotCart[cubeType].cubesBoughtWithHC;
    if (data.currencyType == CurrencyType.SC) {
      existingCubeCount = _depotCart[cubeType].cubesBoughtWithSC;
    }

    if (existingCubeCount + data.numberToAdd > 1000) {
      data.numberToAdd = 1000 - (int)existingCubeCount;
    }

    return existingCubeCount + data.numberToAdd <= 1000;
  }

  /// <summary>
  /// Negative numCubes always passes. Otherwise owned cubes must cover the queued sell count plus
  /// numCubes: 10 owned, 7 queued and 4 more needs 11, so false.
  /// </summary>
  public bool DoesUserHaveEnoughCubes(CubeTypeID type, int numCubes) {
    if (numCubes < 0) {
      return true;
    }

    uint totalCubes = 0;
    if (_depotSellCart.ContainsKey(type)) {
      totalCubes = _depotSellCart[type].cubesBoughtWithSC;
    }

    return cubeInventory.GetCubeLeftCount(type) >= totalCubes + (uint)numCubes;
  }

  /// <summary>
  /// returns whether something is in the cart
  /// </summary>
  /// <param name="type"></param>
  /// <returns></returns>
  public bool IsCubeInCart(CubeTypeID type) {
    return _depotCart.ContainsKey(type);
  }

  public bool IsCubeInSellCart(CubeTypeID type) {
    return _depotSellCart.ContainsKey(type);
  }
  #endregion

  private GameObject _loadingIcon;
}
