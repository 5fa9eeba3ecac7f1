/*
 * Keeps a HUD label in step with the player's level by subscribing a handler at Start and
 * unsubscribing that same handler at OnDestroy.
 */
using Svelto.IoC;
using UnityEngine;

public sealed class HUDPlayerLevelUpdater : MonoBehaviour 
{
    public UILabel playerLevelValueLabel;
    [Inject(true)]
    public IPlayerLevel playerLevel { private get; set; }

    private void Start()
    {
        playerLevel.OnPlayerLevelChanged(OnPlayerLevelUpdate);
    }

    private void OnDestroy()
    {
        playerLevel.UnregisterOnPlayerLevelChanged(OnPlayerLevelUpdate);
    }

    private void OnPlayerLevelUpdate(uint level)
    {
        // The level is written as plain decimal digits.
        playerLevelValueLabel.text = level.ToString();
    }
}
