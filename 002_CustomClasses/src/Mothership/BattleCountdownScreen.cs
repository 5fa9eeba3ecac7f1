/*
 * Shows the lobby statistics table and queue status on the battle countdown screen, driven by an
 * injected controller that receives this view when dependencies are injected. Show resets every
 * label to the placeholder text before new values arrive. Populate folds per-lobby data into one
 * row per tier plus a totals row. SetMyTier tints the player's own tier cells and copies that
 * row's server and battle counts into the summary labels. The per-row label arrays are set in the
 * Unity inspector and must hold at least rows entries, since Populate writes that many.
 */
using UnityEngine;
using Svelto.IoC;

namespace Mothership
{

    public sealed class BattleCountdownScreen : MonoBehaviour, IInitialize
    {
        /// <summary>
        /// Number of tier rows in the table; Populate fills exactly this many entries in each
        /// per-row label array.
        /// </summary>
        public int rows = 10;
        public string emptyValueText = "-";
        public Color myTierColour = new Color(0.04f, 0.64f, 0.94f);
        public Color defaultColour = Color.white;
        public string rankedBattleCountdownText = "Ranked Battles start in";
        public string normalBattleCountdownText = "Normal Battles start in";

        /// <summary>
        /// One lobby's figures: robots and robotsBA hold one count per tier row, and the other
        /// fields hold counts for the whole lobby. Populate reuses the robots arrays as
        /// single-element running totals.
        /// </summary>
        public struct LobbyRoomData
        {
            public uint lobbyTier;
            public int[] robots;
            public int[] robotsBA;
            public int challengers;
            public int megabots;
            public int servers;
            public int battles;
        }

        public UILabel currentWaitTime;
        public UILabel averageWaitTime;
        public UILabel queuePosition;
        public UILabel queueLength;

        public UILabel serversAvailable;
        public UILabel battlesLaunched;

        public UILabel[] robotsOnline;
        public UILabel[] challengersOnline;
        public UILabel[] megabotsOnline;
        public UILabel[] serversOnline;
        public UILabel[] battlesToday;

        public UILabel robotsOnlineTotal;
        public UILabel challengersOnlineTotal;
        public UILabel megabotsOnlineTotal;
        public UILabel serversOnlineTotal;
        public UILabel battlesTodayTotal;

        public UISprite[] robotsCells;
        public UISprite[] challengersCells;
        public UISprite[] megabotsCells;

        public GameObject rankedPanel;
        public GameObject challengePanel;
        public GameObject megaBossPanel;
        public UITexture carouselTexture;
        public UILabel rankedBattleInfo;
        public UILabel rankedBattleCountdown;

        [Inject]
        internal BattleCountdownScreenController battleCountdownScreenController { private get; set; }
        [Inject]
        internal LoadBalancing loadbalancing { private get; set; }

        /// <summary>
        /// Mirrors Show and Hide, so IsActive does not depend on the GameObject state.
        /// </summary>
        bool _isActive;
        /// <summary>
        /// Set after the first tint pass, so the highlight sprite search runs only once per screen
        /// instance.
        /// </summary>
        bool _rankedMenuColorUpdated;

        public void OnDependenciesInjected()
        {
            // Registers this view with the controller, then starts hidden until Show is called.
            battleCountdownScreenController.SetView(this);
            Hide();
        }

        public void Show()
        {
            _isActive = true;
            // Values are cleared before the screen is activated, so numbers from an earlier visit
            // are not shown.
            ClearAllValues();
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _isActive = false;
            gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return _isActive;
        }

        public void SetCarouselTexture(Texture2D texture)
        {
            carouselTexture.mainTexture = texture;
        }

        public void SetCurrentWaitTime(int seconds)
        {
            currentWaitTime.text = GuiUtilities.FormatTime(seconds);
        }

        public void SetQueuePosition(int count)
        {
            queuePosition.text = count.ToString();
        }

        public void SetQueueLength(int count)
        {
            queueLength.text = count.ToString();
        }

        public void SetAverageWaitTime(int time)
        {
            averageWaitTime.text = GuiUtilities.FormatTime(time);

        }

        public void SetRankedBattleCountdown(int seconds)
        {
            rankedBattleCountdown.text = GuiUtilities.FormatTime(seconds);
        }

        public void SetRankedPanelVisible(bool visible)
        {
            rankedPanel.SetActive(visible);
            if (visible)
            {
                try
                {
                    // Only the first child sprite whose name ends in "highlight"
                    // (case-insensitive) is tinted. The flag is set even if none matches. If an
                    // exception is thrown, it is logged, the flag stays false and the search runs
                    // again next time.
                    if(_rankedMenuColorUpdated == false)
                    {
                        foreach (UISprite img in rankedPanel.GetComponentsInChildren<UISprite>())
                        {
                            if (img.gameObject.name.EndsWith("highlight", System.StringComparison.OrdinalIgnoreCase))
                            {
                                img.color = new Color(1, 0.25f, 0.01f);
                                break;
                            }
                        }

                        _rankedMenuColorUpdated = true;
                    }
                }
                catch(System.Exception e)
                {
                    Utility.Console.LogError(e);
                }
                // With the ranked panel shown, the info label takes the normal-battle text;
                // otherwise it takes the ranked text.
                rankedBattleInfo.text = normalBattleCountdownText;
            }
            else
            {
                rankedBattleInfo.text = rankedBattleCountdownText;
            }
        }

        public void SetMegaBossPanelVisible(bool visible)
        {
            megaBossPanel.SetActive(visible);
        }

        public void SetChallengePanelVisible(bool visible)
        {
            challengePanel.SetActive(visible);
        }

        public void Populate(LobbyRoomData[] lobbyRoomData)
        {
            // New accumulators are built on each call, so a repeated Populate replaces the table
            // instead of adding to it.
            LobbyRoomData[] _serverPool = new LobbyRoomData[rows];
            LobbyRoomData totals = new LobbyRoomData();
            // Length-1 arrays act as single counters for all robots and all robotsBA.
            totals.robots = new int[1];
            totals.robotsBA = new int[1];


            for (int i = 0; i < rows; ++i)
            {
                _serverPool[i].robots = new int[1];
                _serverPool[i].robotsBA = new int[1];
            }

            for (int i = 0; i < lobbyRoomData.Length; ++i)
            {
                uint lobbyTier = lobbyRoomData[i].lobbyTier;

                // Lobbies not in use are skipped and add nothing to the rows or the totals.
                if (loadbalancing.IsLobbyInUse(lobbyTier))
                {
                    System.Collections.Generic.List<uint> tiersWithIn = loadbalancing.GetTiersInLobby(lobbyTier);
                    // Tiers are 1-based, so the first tier the lobby reports becomes a 0-based
                    // row; e.g. a lobby reporting tiers 3 and 4 puts its challengers, megabots,
                    // servers and battles in row 2.
                    uint minTierInGroup = tiersWithIn[0] - 1;    //  0-based index

                    // Robot counts are per tier, so they spread across rows; the loop stops at the
                    // shorter of rows and the lobby's robots array.
                    for (int j = 0; j < rows && j < lobbyRoomData[i].robots.Length; ++j)
                    {
                        _serverPool[j].robots[0] += lobbyRoomData[i].robots[j];
                        totals.robots[0] += lobbyRoomData[i].robots[j];
                        _serverPool[j].robotsBA[0] += lobbyRoomData[i].robotsBA[j];
                        totals.robotsBA[0] += lobbyRoomData[i].robotsBA[j];
                    }


                    // All whole-lobby counts land in a single row, whose index must lie between 0
                    // and rows - 1.
                    _serverPool[minTierInGroup].challengers += lobbyRoomData[i].challengers;
                    _serverPool[minTierInGroup].megabots += lobbyRoomData[i].megabots;
                    _serverPool[minTierInGroup].servers += lobbyRoomData[i].servers;
                    _serverPool[minTierInGroup].battles += lobbyRoomData[i].battles;

                    totals.challengers += lobbyRoomData[i].challengers;
                    totals.megabots += lobbyRoomData[i].megabots;
                    totals.servers += lobbyRoomData[i].servers;
                    totals.battles += lobbyRoomData[i].battles;
                }
            }

            for (int i = 0; i < rows; ++i)
            {
                // E shows the row's robots count, and the BaShortName label shows its robotsBA
                // count.
                robotsOnline[i].text = string.Format("E: {0}, {1}: {2}", _serverPool[i].robots[0],
                    LobbyClientEditModeUnity.BaShortName, _serverPool[i].robotsBA[0]);
                // Zero challengers or megabots show emptyValueText, while servers and battles
                // always show a number.
                challengersOnline[i].text = ConvertToString(_serverPool[i].challengers);
                megabotsOnline[i].text = ConvertToString(_serverPool[i].megabots);
                serversOnline[i].text = _serverPool[i].servers.ToStringWithSpacing();
                battlesToday[i].text = _serverPool[i].battles.ToStringWithSpacing();
            }

            // Totals always show numbers, zero included.
            robotsOnlineTotal.text = string.Format("E: {0}, {1}: {2}", totals.robots[0], LobbyClientEditModeUnity.BaShortName
                , totals.robotsBA[0]);
            challengersOnlineTotal.text = totals.challengers.ToStringWithSpacing();
            megabotsOnlineTotal.text = totals.megabots.ToStringWithSpacing();
            serversOnlineTotal.text = totals.servers.ToStringWithSpacing();
            battlesTodayTotal.text = totals.battles.ToStringWithSpacing();
        }

        internal void SetMyTier(uint myLobbyTier, LobbyClientEditModeUnity.LobbyPlayerType myPlayerType)
        {
            // Resetting to the default colour first stops a tier highlighted by an earlier call
            // from staying tinted.
            ClearCellHighlight();
            System.Collections.Generic.List<uint> tiersWithIn = loadbalancing.GetTiersInLobby(myLobbyTier);
            for (int i = 0; i < tiersWithIn.Count; ++i)
            {
                uint cellIndex = tiersWithIn[i] - 1;    //  0-based index

                // The player type picks the column: Boss tints challenger cells, Mega and Hyper
                // tint megabot cells, and every other type tints robot cells. Indexes past the end
                // of the array are skipped.
                switch (myPlayerType)
                {
                    case LobbyClientEditModeUnity.LobbyPlayerType.Boss:
                        if (cellIndex < challengersCells.Length)
                        {
                            challengersCells[cellIndex].color = myTierColour;
                        }
                        break;
                    case LobbyClientEditModeUnity.LobbyPlayerType.Mega:
                    case LobbyClientEditModeUnity.LobbyPlayerType.Hyper:
                        if (cellIndex < megabotsCells.Length)
                        {
                            megabotsCells[cellIndex].color = myTierColour;
                        }
                        break;
                    default:
                        if (cellIndex < robotsCells.Length)
                        {
                            robotsCells[cellIndex].color = myTierColour;
                        }
                        break;
                }
            }

            // Uses myLobbyTier as the row index unchanged and copies whatever Populate last wrote
            // there, or the placeholder if Populate has not run since Show.
            serversAvailable.text = serversOnline[myLobbyTier].text;
            battlesLaunched.text = battlesToday[myLobbyTier].text;
        }

        void ClearCellHighlight()
        {
            for (int cellIndex = 0; cellIndex < robotsCells.Length; ++cellIndex)
            {
                robotsCells[cellIndex].color = defaultColour;
            }

            for (int cellIndex = 0; cellIndex < challengersCells.Length; ++cellIndex)
            {
                challengersCells[cellIndex].color = defaultColour;
            }

            for (int cellIndex = 0; cellIndex < megabotsCells.Length; ++cellIndex)
            {
                megabotsCells[cellIndex].color = defaultColour;
            }
        }

        void ClearAllValues()
        {
            ClearCellHighlight();

            for (int p = 0; p < robotsOnline.Length; p++)
                robotsOnline[p].text = emptyValueText;

            for (int p = 0; p < challengersOnline.Length; p++)
                challengersOnline[p].text = emptyValueText;

            for (int p = 0; p < megabotsOnline.Length; p++)
                megabotsOnline[p].text = emptyValueText;

            for (int p = 0; p < serversOnline.Length; p++)
                serversOnline[p].text = emptyValueText;

            for (int p = 0; p < battlesToday.Length; p++)
                battlesToday[p].text = emptyValueText;

            robotsOnlineTotal.text = emptyValueText;
            challengersOnlineTotal.text = emptyValueText;
            megabotsOnlineTotal.text = emptyValueText;
            serversOnlineTotal.text = emptyValueText;
            battlesTodayTotal.text = emptyValueText;


            currentWaitTime.text = emptyValueText;
            averageWaitTime.text = emptyValueText;
            queuePosition.text = emptyValueText;
            queueLength.text = emptyValueText;

            serversAvailable.text = emptyValueText;
            battlesLaunched.text = emptyValueText;

            // The mega boss and challenge panels are hidden on reset; the ranked panel and its
            // info label keep their state.
            megaBossPanel.SetActive(false);
            challengePanel.SetActive(false);

            rankedBattleCountdown.text = emptyValueText;
        }

        string ConvertToString(int count)
        {
            // Zero shows the placeholder instead of a number.
            return (count != 0) ? count.ToStringWithSpacing() : emptyValueText;
        }
    }
}
