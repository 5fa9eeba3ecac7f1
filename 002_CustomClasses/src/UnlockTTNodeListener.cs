/*
 * Handles the unlock button on a tech tree cube. An UnlockTechTreeNode message goes to the trade
 * presenter, which gets a callback that shows a loading dialog and sends the unlock request. On
 * success the dialog is destroyed, the button is broadcast down the layout panel chain, a sound
 * and analytics event are sent and the tech point balance is refreshed. Each failure path destroys
 * the dialog and shows an error window. The button is fetched in Start, and all these paths share
 * the one _loadingIcon field.
 */
using Mothership;
using Fabric;
using System.Collections.Generic;
using System;
using Svelto.IoC;
using Svelto.Communication.SignalChain;
using Svelto.ServiceLayer;
using UnityEngine;

public sealed class UnlockTTNodeListener : MonoBehaviour, IChainListener
{
    [SerializeField]
    public Transform layoutPanelListener = null;
    private TechTreeCubeButton _ttcButton;
    private GameObject _loadingIcon;

    [Inject(true)]
    internal TechPointsTradePresenter techPointTradePresenter { private get; set; }
    [Inject(true)]
    internal IUnlockedItemsData unlockedItemsData { private get; set; }
    [Inject(true)]
    internal TechPointBalance techPointBalance { private get; set; }
    [Inject(true)]
    internal ITechTreeData techTreeData { private get; set; }
    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { private get; set; }
    [Inject(true)]
    internal IGameObjectFactory gameObjectFactory { private get; set; }

    void Start()
    {
        _ttcButton = GetComponent<TechTreeCubeButton>();
    }

    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            // Convert.ToInt32 turns the generic message into an int so it can be cast to
            // ButtonType.
            ButtonType type = (ButtonType)Convert.ToInt32(message);
            if (type == ButtonType.UnlockTechTreeNode)
            {
                // Holding left shift at click time passes bypass as true to the presenter.
                bool bypass = Input.GetKey(KeyCode.LeftShift);
                TechTreeNode ttn = techTreeData.GetNode(_ttcButton.type);
                // HandleExecuteUnlockTechTreeNode is handed over as the callback that receives the
                // tier to use.
                techPointTradePresenter.RequestUnlockClicked(_ttcButton, ttn, bypass, HandleExecuteUnlockTechTreeNode);
            }
        }
    }


    /// <summary>
    /// Builds and shows a loading dialog that each outcome below destroys, then requests the unlock
    /// of this cube's ID with the given tier.
    /// </summary>
    private void HandleExecuteUnlockTechTreeNode(uint tierToUse)
    {
        _loadingIcon = gameObjectFactory.Build("FadeInLoadingDialog");
        _loadingIcon.name = "UnlockTTNodeLoadingScreen";
        _loadingIcon.SetActive(true);
        _loadingIcon.GetComponent<GenericLoadingScreen>().text = "Contacting the server";

        unlockedItemsData.RequestUnlockItem(
               _ttcButton.type.ID,
               tierToUse,
               (uint[] unlockedCubes, Dictionary<uint, uint> newTP) =>
               {
                   // The node is looked up again inside the callback to read its tech point cost.
                   TechTreeNode ttn = techTreeData.GetNode(_ttcButton.type);

                   Destroy(_loadingIcon);
                   OnUnlockSucceeded(_ttcButton);
                   SendAnalyticEvent(ttn.tpCost);
                   techPointBalance.UpdateTechPointsFromServer(newTP);
               },
               OnUnlockValidFail,
               OnUnlockFailed
        );
    }

    private void OnUnlockSucceeded(TechTreeCubeButton unlockedCube)
    {
        // Sends the unlocked button and true through the signal chain rooted at
        // layoutPanelListener.
        new SignalChain(layoutPanelListener).Broadcast(_ttcButton, true);

        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_KubeUnlocked");
    }

    /// <summary>
    /// The Retry action builds a fresh loading dialog under a different name and calls the failed
    /// behaviour's MainBehaviour to run the request again.
    /// </summary>
    private void OnUnlockFailed(ServiceBehaviour behaviour)
    {
        Destroy(_loadingIcon);

        ErrorWindow.ShowErrorWindow(new GenericErrorData(
                behaviour.errorTitle,
                behaviour.errorBody,
                "Retry",
                () =>
                {
                    _loadingIcon = gameObjectFactory.Build("FadeInLoadingDialog");
                    _loadingIcon.name = "RetryUnlockTTNodeLoadingScreen";
                    _loadingIcon.SetActive(true);
                    _loadingIcon.GetComponent<GenericLoadingScreen>().text = "Contacting the server";
                    behaviour.MainBehaviour();
                })
            );
    }

    /// <summary>
    /// Shows the string table's unlock-cubes error with an OK action whose body is empty.
    /// </summary>
    private void OnUnlockValidFail()
    {
        Destroy(_loadingIcon);

        ErrorWindow.ShowErrorWindow(new GenericErrorData(
            StringTableBase<StringTable>.Instance.GetTitle(StringCode.UNLOCK_CUBES_ERROR),
            StringTableBase<StringTable>.Instance.GetBody(StringCode.UNLOCK_CUBES_ERROR),
            "OK",
            () => { }));
    }

    private void SendAnalyticEvent(uint cost)
    {
        AnalyticsEvent.BI_CubeUnlock(_ttcButton.cubeName, 1);
    }
}
