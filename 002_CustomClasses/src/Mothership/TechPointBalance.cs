/*
 * Holds the player's tech point balance per tier, loads it from the server once dependencies are
 * injected, and broadcasts every new balance through techPointsBalanceUpdated. Exchanges are sent
 * as a tier-to-amount dictionary. While a request is in flight, a loading dialog is shown and
 * keyboard shortcuts are blocked. A successful exchange replaces the balance and updates the
 * wallet; a failure offers a retry or the service's alternative path.
 */
using System.Collections.Generic;
using Svelto.IoC;
using Services.Web;
using Services;
using Svelto.ServiceLayer;
using UnityEngine;

namespace Mothership
{
    internal sealed class TechPointBalance : IInitialize
    {
        [Inject(true)]
        public Svelto.ServiceLayer.IServiceRequestFactory serviceFactory { private get; set; }

        [Inject(true)]
        public IWallet wallet { private get; set; }

        [Inject(true)]
        public IGameObjectFactory gameObjectFactory { private get; set; }

        [Inject(true)]
        public GUIInputController guiInputController { private get; set; }

        /// <summary>
        /// This is the key under which uber tech points are stored in the balance dictionary.
        /// </summary>
        public const uint UBER_TIER_VALUE = 0;

        /// <summary>
        /// Holds uint.MaxValue until the first load answer arrives.
        /// </summary>
        uint _uberTpGCCost = uint.MaxValue;

        /// <summary>
        /// Null until the first server answer, so TryGetTechPointBalance reports false before then.
        /// </summary>
        Dictionary<uint, uint> _techPoints;

        public event System.Action<Dictionary<uint, uint>> techPointsBalanceUpdated = (Dictionary<uint, uint> a) => { };

        GameObject _loadingIcon;

        public void OnDependenciesInjected()
        {
            LoadTechPoints();
        }

        /// <summary>
        /// The loading dialog is shown before the request is sent, and both the success and failure
        /// handlers hide it again.
        /// </summary>
        public void SaveExchangeTierTechPointsRequest(Dictionary<uint, uint> techPointsTransactionClientData)
        {
            ShowLoadingScreen();
            var request = serviceFactory.Create<ISendExchangeTierTechPointsRequest, Dictionary<uint, uint>>(
                techPointsTransactionClientData);
            request.SetAnswer(new ServiceAnswer<ExchangeTpServiceData>(ExchangeTierTpSuccess, ExchangeTierTpSFail));
            request.Execute();
        }

        void ExchangeTierTpSuccess(ExchangeTpServiceData exchangeTpServiceData)
        {
            HideLoadingScreen();
            OnTechPointsBalanceUpdate(exchangeTpServiceData.techPointBalance);
            wallet.SetBalance(exchangeTpServiceData.balance);
        }

        void ExchangeTierTpSFail(ServiceBehaviour behaviour)
        {
            HideLoadingScreen();
            ErrorWindow.ShowErrorWindow(new GenericErrorData(behaviour.errorTitle,
                                                             behaviour.errorBody,
                                                             "Retry",
                                                             behaviour.alternativeText,
                                                             () =>
                                                                {
                                                                    // Retry shows the loading dialog again, because the
                                                                    // failure handler hid it before this window
                                                                    // appeared.
                                                                    ShowLoadingScreen();
                                                                    behaviour.MainBehaviour();
                                                                },
                                                             () =>
                                                                {
                                                                    behaviour.Alternative();
                                                                    // The alternative path re-broadcasts the unchanged
                                                                    // cached balance, so listeners receive the
                                                                    // pre-exchange values again.
                                                                    OnTechPointsBalanceUpdate(_techPoints);
                                                                }));
        }

        public bool TryGetTechPointBalance(out Dictionary<uint, uint>  techPointsBalance)
        {
            var hasBalance = false;
            techPointsBalance = null;

            if (_techPoints != null)
            {
                // Hands out the cached dictionary itself, not a copy.
                techPointsBalance = _techPoints;
                hasBalance = true;
            }

            return hasBalance;
        }

        public uint GetUberTechPoints()
        {
            return GetTechPoints(UBER_TIER_VALUE);
        }

        public uint GetTechPoints(uint tier)
        {
            uint techPoints;

            // A tier missing from the balance yields 0, the default value that TryGetValue leaves.
            _techPoints.TryGetValue(tier, out techPoints);
            return techPoints;
        }

        public uint GetUberTpGCCost()
        {
            return _uberTpGCCost;
        }

        public void UpdateTechPointsFromServer(Dictionary<uint, uint> newTechPointsBalance)
        {
            OnTechPointsBalanceUpdate(newTechPointsBalance);
        }

        internal void LoadTechPoints()
        {
            var loadTechPointsRequest = serviceFactory.Create<ILoadTechPointsRequest>().SetAnswer(new ServiceAnswer<LoadTechPointsAnswer>(InitTechPoints, OnTechPointsLoadFail));
            loadTechPointsRequest.Execute();
        }

        void InitTechPoints(LoadTechPointsAnswer techPointsAnswer)
        {
            _uberTpGCCost = techPointsAnswer.uberTpGCCost;
            OnTechPointsBalanceUpdate(techPointsAnswer.tpBalance);
        }

        void OnTechPointsSaveFail(ServiceBehaviour behaviour)
        {
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }

        void OnTechPointsLoadFail(ServiceBehaviour behaviour)
        {
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }

        void OnTechPointsBalanceUpdate(Dictionary<uint, uint> newTechPointsBalance)
        {
            // Copies the incoming dictionary so that later changes to the caller's instance do not
            // alter the cached balance. Listeners receive the cached instance.
            _techPoints = new Dictionary<uint, uint>(newTechPointsBalance);
            techPointsBalanceUpdated(_techPoints);
        }

        public void ShowLoadingScreen()
        {
            guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
            // Only one dialog is built. Repeated calls while it exists just reapply the input
            // restriction.
            if (_loadingIcon == null)
            {
                _loadingIcon = gameObjectFactory.Build("GenericLoadingDialog");
                _loadingIcon.name = "LoadingScreen";
                _loadingIcon.SetActive(true);
                _loadingIcon.GetComponent<GenericLoadingScreen>().text = "Contacting the server";
            }
        }

        public void HideLoadingScreen()
        {
            // All shortcuts are restored even if no dialog exists.
            guiInputController.SetShortCutMode(ShortCutMode.AllShortCuts);
            if (_loadingIcon != null)
            {
                GameObject.Destroy(_loadingIcon);
            }
        }
    }
}
