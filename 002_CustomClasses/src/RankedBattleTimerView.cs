/*
 * Ranked battle timer widget with labels, a panel and colour bars, driven by the presenter it
 * registers with on injection.
 */
using Svelto.IoC;
using UnityEngine;

public class RankedBattleTimerView : MonoBehaviour, IInitialize
{
    public UILabel description;
    public UILabel time;
    public UIPanel countdownPanel;
    public Color rankedColour;
    public Color nonRankedColour;
    public UISprite[] rankedBattleBar;

    [Inject]
    internal RankedBattleTimerPresenter rankedBattleTimerPresenter { private get; set; }

    public void OnDependenciesInjected()
    {
        // Set in code, so any inspector value for rankedColour is replaced here, while
        // nonRankedColour keeps its inspector value.
        rankedColour = new Color(1f, 0.25f, 0.01f);
        Initialise();
        // Registered after the placeholder text is set, so the presenter never sees an empty time
        // label.
        rankedBattleTimerPresenter.SetView(this);
    }

    public void SetRankedColour()
    {
        for (int i = 0; i < rankedBattleBar.Length; i++)
        {
            rankedBattleBar[i].color = rankedColour;
        }
    }

    public void SetUnrankedColour()
    {
        for (int i = 0; i < rankedBattleBar.Length; i++)
        {
            rankedBattleBar[i].color = nonRankedColour;
        }
    }

    public void SetTime(int seconds)
    {
        time.text = GuiUtilities.FormatTime(seconds);
    }

    public void SetDescription(string text)
    {
        description.text = text;
    }

    /// <summary>
    /// Toggles only the countdown panel's object, not this component's, so this script keeps
    /// receiving calls while hidden.
    /// </summary>
    public void Hide()
    {
        countdownPanel.gameObject.SetActive(false);
    }

    public void Show()
    {
        countdownPanel.gameObject.SetActive(true);
    }

    private void Initialise()
    {
        time.text = "--:--";
    }
}
