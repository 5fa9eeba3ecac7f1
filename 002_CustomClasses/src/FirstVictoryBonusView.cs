using Svelto.IoC;
using UnityEngine;

/// <summary>
/// The first-victory-of-the-day panel; it hands itself to its presenter, which shows and hides it.
/// </summary>
public sealed class FirstVictoryBonusView : MonoBehaviour
{
    [Inject(true)]
    internal FirstVictoryBonusPresenter presenter { private get; set; }

    void Start()
    {
        presenter.SetDailyWinPanel(this);
    }

    internal void Show()
    {
        gameObject.SetActive(true);
    }

    internal void Hide()
    {
        gameObject.SetActive(false);
    }
}
