/*
 * Shows one player-list row on the HUD as a kills label and a name label, blanked on wake and then
 * filled and tinted by callers.
 */
using UnityEngine;

public sealed class PlayerListHUDWidget : MonoBehaviour
{
    public UILabel killsLabel;
    public UILabel nameLabel;
    private void Awake()
    {
        this.killsLabel.text = string.Empty;
        this.nameLabel.text = string.Empty;
    }
    /// <summary>
    /// A kill count of exactly "0" is shown as "-"; any other string, including "00" or an empty
    /// one, is shown as given.
    /// </summary>
    public void SetPlayerKills(string kills, string name)
    {
        if (kills == "0")
        {
            kills = "-";
        }
        this.killsLabel.text = kills;
        this.nameLabel.text = name;
    }
    /// <summary>
    /// isPlayer is checked first, so the local player's row keeps the player colour even when
    /// isDead is also true.
    /// </summary>
    public void SetColour(bool isPlayer, bool isDead)
    {
        if (isPlayer)
        {
            this.killsLabel.color = PlayerColours.playerColor;
            this.nameLabel.color = PlayerColours.playerColor;
            return;
        }
        if (isDead)
        {
            this.killsLabel.color = PlayerColours.deadColor;
            this.nameLabel.color = PlayerColours.deadColor;
            return;
        }
        this.killsLabel.color = PlayerColours.defaultColor;
        this.nameLabel.color = PlayerColours.defaultColor;
    }
}
