/*
 * Fills a HUD slider with the player's level progress, which the injected controller reports
 * through a callback registered at Start.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class HUDPlayerLevelProgress : MonoBehaviour
{
    public UISlider playerLevelProgressBar;
    [Inject(true)]
    public IPlayerLevelAdvancementController playerLevelAdvancementController { private get; set; }

    private void Start()
    {
        playerLevelAdvancementController.OnPlayerLevelProgressLoaded(OnPlayerLevelProgressLoad);
    }

    private void OnPlayerLevelProgressLoad(float progress)
    {
        // The reported progress goes into the slider value unchanged, with no scaling.
        playerLevelProgressBar.value = progress;
    }
}
