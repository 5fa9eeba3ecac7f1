/*
 * Dialog that registers itself with the tech-points trade presenter once dependencies are
 * injected, and unregisters itself when destroyed. Signal-chain messages that are a Cancel
 * ButtonType raise insufficientFundsHide, while other types are ignored.
 */
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

public class InsufficientFundsDialog : MonoBehaviour, IChainListener, IInitialize
{
    /// <summary>
    /// The empty starting handler means Invoke works without any subscribers.
    /// </summary>
    public event System.Action insufficientFundsHide = () => {};

    [Inject(true)]
    internal TechPointsTradePresenter techPointsTradePresenter { private get; set; }

    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            // Convert is used because a generic T cannot be cast straight to the enum.
            var type = (ButtonType) System.Convert.ToInt32(message);
            switch (type)
            {
                case ButtonType.Cancel:
                    OnInsufficientFundsHide();
                    break;
            }
        }
    }

    public void OnDependenciesInjected()
    {
        techPointsTradePresenter.RegisterInsufficientFundsDialog(this);
    }

    void OnDestroy()
    {
        techPointsTradePresenter.UnregisterInsufficientFundsDialog(this);
    }

    void OnInsufficientFundsHide()
    {
        insufficientFundsHide.Invoke();
    }
}
