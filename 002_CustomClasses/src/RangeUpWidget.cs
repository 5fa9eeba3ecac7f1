/*
 * Drives a popup panel that starts hidden. It opens with an animation and a sound. When asked to
 * hide, it plays a closing animation and waits that clip's length, then deactivates itself and
 * sets the GUI screen state to None. On injection it hands itself to the last-battle-score
 * controller. IsActive is true from the show call until the closing wait finishes.
 */
using UnityEngine;
using System.Collections;
using Fabric;
using Svelto.IoC;

public sealed class RangeUpWidget : MonoBehaviour, IInitialize
{
    public string openingAnimationName = "Level_bonus_opening";
    public string closingAnimationName = "Level_bonus_closing";

    [Inject]
    internal LastBattleScoreController lastBattleScore { private get; set; }

    [Inject]
    internal GUIInputController guiInputController { private get; set; }

    public void OnDependenciesInjected()
    {
        lastBattleScore.rangeUpWidget = this;
    }

    void Start()
    {
        // Cached before the object is deactivated, since the show and hide calls both use it.
        _animation = GetComponentInChildren<Animation>();
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Stopping coroutines here means that if the panel is disabled before the closing wait
        // ends, the callback never runs and _isActive stays true.
        StopAllCoroutines();
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void PlayShowAnimations()
    {
        gameObject.SetActive(true);
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuIn", EventAction.PlaySound);
        _animation.Play(openingAnimationName);
        _isActive = true;
    }

    public void PlayHideAnimations()
    {
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuOut", EventAction.PlaySound);
        _animation.Play(closingAnimationName);
        // The wait equals the closing clip's length in seconds, so the panel is switched off when
        // that clip ends.
        StartCoroutine(AnimationEndCallBack(_animation[closingAnimationName].length));
    }

    IEnumerator AnimationEndCallBack(float waitTime)
    {
        yield return WaitCache.GetWait(waitTime);

        this.gameObject.SetActive(false);
        _isActive = false;
        guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
    }

    public void SetValues(uint oldRange, uint newRange)
    {

    }

    void AUDIO_GUI_Bonus_Detail_In()
    {
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuDetail", EventAction.PlaySound);
    }

    void AUDIO_GUI_Bonus_Detail_Noob_In()
    {

    }

    void AUDIO_GUI_Bonus_Detail_Total_In()
    {
        Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuDetailTotal", EventAction.PlaySound);
    }

    private Animation _animation;

    private bool _isActive;
}
