using System.Collections.Generic;
using Mothership;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

/// <summary>
/// The premium purchase screen: a row for each premium pack on sale, whose button buys the pack with
/// galaxy cash (BuyPremiumPack).
/// </summary>
public sealed class BuyPremiumView : MonoBehaviour, IChainListener
{
    // One row, cloned for each pack: a label for the pack and a button that sends its position.
    public GameObject packTemplate;

    [Inject(true)]
    internal BuyPremiumDisplay display { private get; set; }

    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { private get; set; }

    [Inject(true)]
    internal IWallet wallet { private get; set; }

    [Inject(true)]
    internal PremiumMembership premium { private get; set; }

    List<PremiumPackData> _packs;

    void Start()
    {
        display.view = this;
        packTemplate.SetActive(false);
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (_packs != null)
            return;
        var request = serviceFactory.Create<ILoadPremiumPackDataRequest>();
        request.SetAnswer(new ServiceAnswer<PremiumInfoResponse>(OnPacksLoaded, ErrorWindow.ShowStandardErrorWindow));
        request.Execute();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnPacksLoaded(PremiumInfoResponse response)
    {
        _packs = response.packs;
        for (int i = 0; i < _packs.Count; i++)
        {
            GameObject row = Instantiate(packTemplate) as GameObject;
            row.transform.parent = packTemplate.transform.parent;
            row.GetComponentInChildren<UILabel>().text = _packs[i].description + " " + _packs[i].GCPrice;
            row.GetComponentInChildren<UIButtonBroadcasterUInt>().sendValue = (uint)i;
            row.SetActive(true);
        }
    }

    public void Listen<T>(T message)
    {
        if (!(message is uint))
            return;
        // The request takes the pack's position and sends the server its number (position + 1).
        var request = serviceFactory.Create<IBuyPremiumPackRequest, uint>((uint)(object)message);
        request.SetAnswer(new ServiceAnswer<PremiumPurchaseResponse>(OnPackBought, ErrorWindow.ShowStandardErrorWindow));
        request.Execute();
    }

    void OnPackBought(PremiumPurchaseResponse response)
    {
        wallet.RefreshBalance();
        premium.LoadPremiumUserState(true);
    }
}
