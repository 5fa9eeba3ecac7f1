/*
 * Displays one player's entry on the scoreboard. Set copies a PlayerBattleScoreData into the text
 * fields, colors the row, configures the friend, chat and warn buttons, lines up the visible side
 * buttons and shows the robot class icons. The row remembers the display index passed to Set.
 * InviteFriend and StartFriendChat raise events with that index so the owning board can map a
 * click back to the player's data.
 */
using CustomClasses.Common;
using CustomClasses.UI.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses
{
    class BattleScoreScreenRow : MonoBehaviour
    {
        /// <summary>
        /// When true, Set recolors all text and icons with the player's text color.
        /// </summary>
        public bool recolorText = false;

        public Image coloredImage;

        public Text usernameText;

        public Text killsText;

        public Text deathsText;

        public Text assistsText;
        
        public Text healText;

        public Text damageText;

        public Text objectiveText;

        public Text scoreText;

        public Button friendsButton;

        public Button chatButton;

        public Button warnButton;

        /// <summary>
        /// Laid out left to right by Set; only buttons that are both enabled and active take a
        /// slot.
        /// </summary>
        public Button[] sideButtons;

        [Header("Robot Class")]
        public Image weaponClassIcon;

        public Image airIcon, groundIcon;

        internal event Action<int> OnInviteFriend;

        internal event Action<int> OnStartFriendChat;

        /// <summary>
        /// Horizontal spacing between consecutive visible side buttons.
        /// </summary>
        public float buttonOffset = 10f;

        public void SetColor(Color color)
        {
            this.coloredImage.color = color;
        }

        /// <summary>
        /// usernameText must be assigned; every other field may be unassigned and is skipped when
        /// null.
        /// </summary>
        public void SetTextColor(Color color)
        {
            // we want to color the text, so that it reads better
            // on the player faction colors
            this.usernameText.color = color;

            if (this.killsText != null)
                this.killsText.color = color;

            if (this.deathsText != null)
                this.deathsText.color = color;

            if (this.assistsText != null)
                this.assistsText.color = color;

            if (this.healText != null)
                this.healText.color = color;

            if (this.damageText != null)
                this.damageText.color = color;

            if (this.objectiveText != null)
                this.objectiveText.color = color;

            if (this.scoreText != null)
                this.scoreText.color = color;

            if (this.weaponClassIcon != null)
                this.weaponClassIcon.color = color;

            if (this.airIcon != null)
                this.airIcon.color = color;

            if (this.groundIcon != null)
                this.groundIcon.color = color;
        }

        public void SetName(string username)
        {
            this.usernameText.text = username;
        }

        public void SetKills(int kills)
        {
            this.killsText.text = kills.ToStringWithSpacing();
        }

        public void SetDeaths(int deaths)
        {
            this.deathsText.text = deaths.ToStringWithSpacing();
        }

        public void SetAssists(int assists)
        {
            this.assistsText.text = assists.ToStringWithSpacing();
        }

        public void SetHeal(uint heal)
        {
            this.healText.text = heal.ToStringWithSpacing();
        }

        public void SetDamage(uint damage)
        {
            this.damageText.text = damage.ToStringWithSpacing();
        }

        public void SetObjective(uint objective)
        {
            this.objectiveText.text = objective.ToStringWithSpacing();
        }

        /// <summary>
        /// Rounds down before formatting, so 12.9 shows as 12 and -0.5 as -1.
        /// </summary>
        public void SetScore(float score)
        {
            this.scoreText.text = Mathf.FloorToInt(score).ToStringWithSpacing();
        }

        public float CalculateScore(PlayerBattleScoreData data)
        {
            return data.CalculateScore();
        }

        /// <summary>
        /// The friends button appears only in the Simulation game state and never on the player's
        /// own row. The chat button is always made non-interactable and hidden. The warn button is
        /// hidden, although its interactable flag is set for moderators on other players' rows.
        /// </summary>
        internal void SetFriendStatus(PlayerBattleScoreData.FriendStatus status)
        {
            bool isPrivateLobbyGame = WorldSwitching.GetGameState() == GameState.Simulation;
            this.friendsButton.gameObject.SetActive(isPrivateLobbyGame && status != PlayerBattleScoreData.FriendStatus.Self);
            this.chatButton.interactable = false;
            this.chatButton.gameObject.SetActive(this.chatButton.interactable);

            //Enable Kick and Ban functionality for Moderators.
            this.warnButton.interactable = ModerationData.IsMod && (status != PlayerBattleScoreData.FriendStatus.Self);
            this.warnButton.gameObject.SetActive(false);

            // Any unlisted status falls through to the disabled handling. Disabled states swap the
            // disabled color, so the greyed-out button shows yellow for a sent invite and green
            // for an existing friend.
            switch (status)
            {
                default:
                case PlayerBattleScoreData.FriendStatus.Disabled:
                case PlayerBattleScoreData.FriendStatus.Self:
                    this.friendsButton.interactable = false;
                    SetFriendButtonDisabledColor(Color.gray);
                    break;

                case PlayerBattleScoreData.FriendStatus.InviteSent:
                    this.friendsButton.interactable = false;
                    SetFriendButtonDisabledColor(new Color(0.96f, 0.925f, 0f));
                    break;

                case PlayerBattleScoreData.FriendStatus.NotFriend:
                    this.friendsButton.interactable = true;
                    break;

                case PlayerBattleScoreData.FriendStatus.AlreadyFriends:
                    this.friendsButton.interactable = false;
                    SetFriendButtonDisabledColor(new Color(0.1f, 0.68f, 0f));
                    break;
            }
        }

        /// <summary>
        /// ColorBlock is a struct, so it is copied, changed and assigned back; changing the copy
        /// alone would have no effect.
        /// </summary>
        void SetFriendButtonDisabledColor(Color color) 
        {
            //Change the colors block of the Image that allows addfriend to avoid interactable visual style.
            ColorBlock temp = this.friendsButton.colors;
            temp.disabledColor = color;
            this.friendsButton.colors = temp;
        }

        public void Set(PlayerBattleScoreData data, int idx)
        {
            //Recoloring the text is used for team display, small extra details for viewer comfort.
            if (this.recolorText) { 
                var fixedColor = data.GetTextColor();
                this.SetTextColor(fixedColor);
            }

            // Lerp the background colors for every other row
            // This keeps the player color in its own row, but we can do some legibility checks on it
            if (!data.isMe && idx % 2 == 1)
            {
                // Odd rows other than the local player's are darkened 20% toward black for
                // contrast. For example, row index 1 gets 0.8 of the plaque color plus 0.2 black,
                // while index 0 and the player's own row keep the plain color.
                var fixedColor = Color.Lerp(data.GetBackgroundPlaqueColor(), Color.black, 0.2f);
                this.SetColor(fixedColor);
            }
            else
            {
                this.SetColor(data.GetBackgroundPlaqueColor());
            }

            // Stored so the invite and chat events report this row's current display index.
            this._idx = idx;
            this.SetName(data.playerName);
            this.SetKills(data.kills);
            this.SetDeaths(data.deaths);
            this.SetAssists(data.assists);
            this.SetHeal(data.healCpu);
            this.SetDamage(data.damageCpu);
            this.SetObjective(data.objective);
            this.SetScore(this.CalculateScore(data));
            this.SetFriendStatus(data.friendStatus);

            // The first side button's starting position is captured once and anchors every later
            // layout.
            if (!this._firstButtonPosAssigned)
            {
                this._firstButtonPos = this.sideButtons[0].transform.localPosition;
                this._firstButtonPosAssigned = true;
            }

            int buttonIdx = 0;
            // Visible buttons are packed without gaps: with offset 10 and the middle one of three
            // hidden, the first and third sit at +0 and +10.
            foreach (var sideButton in sideButtons)
            {
                if (sideButton.enabled && sideButton.gameObject.activeSelf)
                {
                    sideButton.transform.localPosition = this._firstButtonPos + new Vector3(this.buttonOffset * buttonIdx, 0, 0);
                    buttonIdx++;
                }
            }
            // Chassis and weapon class are looked up by player name and machine id, so a changed
            // machine id shows new icons on the next Set.
            RobotClass chassisClass = LobbyClientUnity.GetRobotClass(data.playerName,data.machineId);
            WeaponCategory weaponClass = LobbyClientUnity.GetWeaponCategory(data.playerName, data.machineId);
            RobotClassDisplayUtility.SetDisplay(chassisClass, weaponClass, weaponClassIcon, groundIcon, airIcon);
        }

        bool _firstButtonPosAssigned = false;
        Vector3 _firstButtonPos;

        int _idx;

        /// <summary>
        /// Has no effect when nothing is subscribed.
        /// </summary>
        public void InviteFriend()
        {
            if (OnInviteFriend != null)
                OnInviteFriend(_idx);
        }

        public void StartFriendChat()
        {
            if (OnStartFriendChat != null)
                OnStartFriendChat(_idx);
        }
    }
}
