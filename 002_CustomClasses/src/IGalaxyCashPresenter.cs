/*
 * Presenter that takes an IGalaxyCashATMView and a currency, buys shop items, and raises a
 * shop-open event.
 */
using System;

internal interface IGalaxyCashPresenter
{
    event Action OnShowGalaxyShop;

    void OptionSelected();
    void SetView(IGalaxyCashATMView view);
    void BuyItem(GalaxyCashShopItem galaxyCashShopItem);
    void SetCurrency(RealMoneyCurrency currency);
}
