/*
 * HUD label showing the online player count as rich text, limited to three screens through its
 * whitelist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI
{
    internal class OnlinePlayerCountDisplay : HUDBehaviourBase, IDisplayOnlinePlayerCount, Framework.ES.IComponent
    {
        private readonly string Text = "Players Online: ";
        private readonly string NoPlayers = "<color=#e38a0e>--</color>";
        public Text playerCountLabel;

        private GuiScreens[] _screenWL = {
            GuiScreens.Chat,
            GuiScreens.None,
            GuiScreens.BattleCountdown
        };

        public override GuiScreens[] ScreenWhitelist => _screenWL;

        public bool IsActive()
        {
            return this.gameObject.activeInHierarchy;
        }

        public void OnPlayerCountUpdated(int count)
        {
            // Any negative count shows the placeholder in its color tag in place of a number.
            if (count < 0)
            {
                this.playerCountLabel.text = FastConcatUtility.FastConcat(Text, " ", NoPlayers);
                return;
            }
                
            // For a count of 12 the label reads the prefix, a space, then 12 wrapped in a color
            // tag.
            this.playerCountLabel.text = FastConcatUtility.FastConcat(Text, " <color=#e8bd10>", count.ToString(), "</color>");
        }
    }
}
