using Svelto.IoC;
using UnityEngine;

/// <summary>
/// The tech tree hint popup; it hands itself to its presenter, which shows and hides it.
/// </summary>
public sealed class UITechTreeHintPopup : MonoBehaviour, IInitialize
{
    [Inject(true)]
    internal TechPointsTradePresenter techPointTradePresenter { private get; set; }

    public void OnDependenciesInjected()
    {
        techPointTradePresenter.SetUiTechTreeHintPopup(this);
    }
}
