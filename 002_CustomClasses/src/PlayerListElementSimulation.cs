/*
 * A Unity row for one player in a player list. SetPlayer fills the name, tier, robot and
 * premium-bonus labels. It shows the platoon marker only for a non-negative id, switches between
 * the flying and ground sprites, and shows either a megabot icon or at most one weapon icon. The
 * SetColour overloads recolour the text labels, and the second one also chooses the premium
 * label's colour.
 */
using UnityEngine;

public sealed class PlayerListElementSimulation : MonoBehaviour
{
    public GameObject flyingSprite;
    public GameObject groundSprite;

    public GameObject weaponPlasma;
    public GameObject weaponRail;
    public GameObject weaponSMG;
    public GameObject weaponEmpty;
    public GameObject weaponMedic;
    public GameObject weaponTesla;
    public GameObject classMegabot;
    /// <summary>
    /// Opaque yellow in RGBA, used for another player's premium bonus.
    /// </summary>
    public Color premiumColor = new Color(1, 1, 0, 1);

    public UILabel nameLabel;
    public UILabel tierLabel;
    public UILabel robotNameLabel;
    public UILabel platoonIdLabel;
    public UISprite platoonSymbol;
    public UILabel premiumBonusLabel;

    private int teamId;

    internal void SetPlayer(LobbyServiceLayer.PlayerDataDependency player, string prettyTier, string filteredRobotName, int premiumBonusAmount, int visiblePlatoonId)
    {
        nameLabel.text = player.playerName;
        tierLabel.text = prettyTier;
        robotNameLabel.text = filteredRobotName;

        // Any negative id, such as -1, hides both the symbol and the number.
        platoonSymbol.gameObject.SetActive(visiblePlatoonId >= 0);
        platoonIdLabel.gameObject.SetActive(visiblePlatoonId >= 0);

        // Kept for ApplyTeamColour's lookup.
        teamId = player.teamId;

        if (visiblePlatoonId >= 0)
        {
            platoonIdLabel.text = visiblePlatoonId.ToString();
        }

        // A bonus of 25 shows as "+25%".
        premiumBonusLabel.text = $"+{premiumBonusAmount.ToString()}%";

        bool isFlier = RobotClassUtility.IsFlier(player.robotClass);
        flyingSprite.SetActive(isFlier);
        groundSprite.SetActive(!isFlier);

        // Megabots hide every weapon icon; for any other robot, a category outside these six shows
        // no weapon icon.
        bool isMegabot = player.robotClass == RobotClass.MegabotGround || player.robotClass == RobotClass.MegabotFlier;
        weaponPlasma.SetActive(!isMegabot && player.weaponCategory == WeaponCategory.PlasmaCannon);
        weaponRail.SetActive(!isMegabot && player.weaponCategory == WeaponCategory.RailGun);
        weaponSMG.SetActive(!isMegabot && player.weaponCategory == WeaponCategory.LaserCannon);
        weaponEmpty.SetActive(!isMegabot && player.weaponCategory == WeaponCategory.NotAWeapon);
        weaponMedic.SetActive(!isMegabot && player.weaponCategory == WeaponCategory.NanoBeam);
        weaponTesla.SetActive(!isMegabot && player.weaponCategory == WeaponCategory.TeslaRam);

        classMegabot.SetActive(isMegabot);
    }

    private void ApplyTeamColour(GameObject go)
    {
        // Does nothing for a null object or a team id with no colour entry; otherwise it tints
        // every UISprite beneath the object.
        if (go != null && TeamColourUtility.uiColours.TryGetValue(teamId, out var teamColour))
        {
            foreach (UISprite sprite in go.GetComponentsInChildren<UISprite>())
            {
                sprite.color = teamColour;
            }
        }

    }

    /// <summary>
    /// Leaves the premium bonus label's colour untouched.
    /// </summary>
    public void SetColour( Color colour )
    {
        nameLabel.color = colour;
        tierLabel.color = colour;
        robotNameLabel.color = colour;
    }

    public void SetColour( Color colour, bool isPremium, bool isMe )
    {
        nameLabel.color = colour;
        tierLabel.color = colour;
        robotNameLabel.color = colour;

        // The premium colour applies only to other players' premium rows; the local player's own
        // row uses the given colour.
        if (!isMe && isPremium)
        {
            premiumBonusLabel.color = premiumColor;
        }
        else
        {
            premiumBonusLabel.color = colour;
        }
    }

    public void SetTierLabelColour(Color colour)
    {
        tierLabel.color = colour;
    }
}
