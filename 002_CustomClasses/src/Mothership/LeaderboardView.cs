/*
 * Shows one page of the league leaderboard, with the player's row highlighted and an arrow beside
 * it. After injection it finds each row's rank, name, score and stripe widgets by child-name
 * prefix, records the highlighted and normal colours from those rows, clears the board and
 * subscribes to the presenter's OnChangedLeaderboard. Each league answer either shows the locked
 * screen or fills the rows, the neighbouring-league scores and the player highlight. Disabling the
 * view raises close, and destroying it unsubscribes.
 */
using System;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public class LeaderboardView : MonoBehaviour, IChainListener, IInitialize, ILeaderboardView
    {
        // Events for ILeaderboardView
        public event Action close = delegate { };

        // locked view            
        public GameObject   lockedScreen;

        // filter lines
        public UILabel      playerTierAndLeague;

        /// <summary>
        /// References to one row's widgets, filled by GetAllLabelsForPanel.
        /// </summary>
        public struct LeaderboardLine
        {
            public UILabel  rankLabel;
            public UILabel  nameLabel;
            public UILabel  scoreLabel;
            public UIWidget boxGreyStripe;
        }

        public GameObject[] playerLines;
        LeaderboardLine[]   _lines;

        /// <summary>
        /// Row currently highlighted as the player's. Starting at 5 matches the template row whose
        /// colours are the player colours, so the first update resets that row to normal colours.
        /// </summary>
        uint                _curPlayerLine = 5;

        // next/prev league line
        public GameObject   arrow;
        public UILabel      nextLeague;
        public UILabel      nextLeagueScore;
        public UILabel      prevLeague;
        public UILabel      prevLeagueScore;    

        /// <summary>
        /// These colours are read from the row widgets during setup.
        /// </summary>
        Color               _nonPlayerLineColour;
        Color               _nonPlayerTextColour;
        Color               _playerLineColour;
        Color               _playerTextColour;

        #region Injections
        [Inject(true)] internal LeaderboardPresenter leaderboardPresenter { private get; set; }
        #endregion

        /// <summary>
        /// Chain messages are accepted but change nothing in the view.
        /// </summary>
        public void Listen<T>(T message)
        {
        }

        #region IInitialize
        public void OnDependenciesInjected()
        {
            GetAllLabelsForPanel();
            CleanLeaderboard();
            leaderboardPresenter.OnChangedLeaderboard += HandleOnChangeLeaderboard;
        }

        void OnEnable()
        {
        }
        #endregion

        void OnDestroy()
        {
            leaderboardPresenter.OnChangedLeaderboard -= HandleOnChangeLeaderboard;
        }

        void OnDisable()
        {
            // close fires on every disable, whatever the cause.
            close();
        }

        public void SetLeaderboardAsLoading()
        {
            CleanLeaderboard();

            // Each l is a copy of the struct, but its fields reference the same widgets, so
            // writing through it changes the labels on screen.
            foreach (LeaderboardLine l in _lines)
            {
                l.rankLabel.text = ".";
                l.nameLabel.text = "LOADING...";
                l.scoreLabel.text = ".";
                l.boxGreyStripe.color = _nonPlayerLineColour;


                l.rankLabel.color = _nonPlayerTextColour;
                l.nameLabel.color = _nonPlayerTextColour;
                l.scoreLabel.color = _nonPlayerTextColour;
            }

            playerTierAndLeague.text = "LOADING...";
            nextLeague.text = "LOADING...";
            nextLeagueScore.text = ".";
            prevLeague.text = "LOADING...";
            prevLeagueScore.text = ".";
        }

        public void SetLeaderboardLocked(bool locked)
        {
            CleanLeaderboard();
            // Clearing first means that unlocking also starts from blank rows.
            lockedScreen.SetActive(locked);
        }

        #region Event Handlers
        void HandleOnChangeLeaderboard(LeaderboardPlayerIndexServiceAnswer playerRangeRankAnswer)
        {
            //if this tier is locked
            if (playerRangeRankAnswer.thisLeagueTier < 5)
            {
                // League tiers below 5 show the locked screen and no rows.
                SetLeaderboardLocked(true);
                CleanLeaderboard();
                return;
            }
            
            SetLeaderboardLocked(false);

            //populate names, ranks, etc.
            uint curRank = playerRangeRankAnswer.rankFirstPlayerInList;
            // The number of rows filled is the answer's score count. playerNames is indexed in
            // step with it, so it needs at least as many entries.
            int count = playerRangeRankAnswer.playerScores.Count;

            //update all labels
            for (int i = 0; i < _lines.GetLength(0); ++i)
            {
                //check if we are in the playerList range (count may be less)
                if (i < count)
                {
                    // Ranks in the answer are zero-based: a rankFirstPlayerInList of 40 shows 41,
                    // 42 and so on down the rows.
                    _lines[i].rankLabel.text = (curRank + 1).ToString();
                    _lines[i].nameLabel.text = playerRangeRankAnswer.playerNames[i];
                    // The format groups thousands and always shows at least one digit: 1234567
                    // becomes 1,234,567 with the current culture's separator, and 0 becomes 0.
                    _lines[i].scoreLabel.text = playerRangeRankAnswer.playerScores[i].ToString("###,###,##0");

                    curRank++; 
                }
                    // clear out the rest
                    else
                    {
                        _lines[i].rankLabel.text = string.Empty;
                        _lines[i].nameLabel.text = string.Empty;
                        _lines[i].scoreLabel.text = string.Empty;
                    }
            }

            nextLeagueScore.text = playerRangeRankAnswer.nextLeagueLowestScore.ToString("###,###,##0");
            prevLeagueScore.text = playerRangeRankAnswer.prevLeagueHighestScore.ToString("###,###,##0");

            //next, were going to highlight the player name and arrow the next to player.
            uint playerLine = playerRangeRankAnswer.playerRankInRange - playerRangeRankAnswer.rankFirstPlayerInList;

            //Reset color of old player line
            if (_curPlayerLine < playerLines.GetLength(0))
            {
                // The old row is reset before _curPlayerLine is replaced, so only one row keeps
                // the player colours.
                SetLineColour(_curPlayerLine, _nonPlayerLineColour, _nonPlayerTextColour);
            }

            // playerLine is playerRankInRange minus rankFirstPlayerInList in unsigned arithmetic,
            // e.g. 43 - 40 = 3. A player ranked before the first row wraps to a huge value, which
            // fails the row-count checks, so no row is highlighted and the arrow is hidden.
            _curPlayerLine = playerLine;

            //set color of new player line
            if (_curPlayerLine < playerLines.GetLength(0))
            {
                SetLineColour(_curPlayerLine, _playerLineColour, _playerTextColour);
            }

            //arrow
            MovePlayerArrow(_curPlayerLine);
        }

        void SetLineColour(uint line, Color lineColour, Color textColour)
        {
            _lines[line].boxGreyStripe.color = lineColour;

            _lines[line].rankLabel.color = textColour;
            _lines[line].nameLabel.color = textColour;
            _lines[line].scoreLabel.color = textColour;
        }

        void MovePlayerArrow(uint line)
        {
            if (line < playerLines.GetLength(0))
            {
                // hold on to initial positioning
                Vector3 arrowPos = arrow.transform.localPosition;
                // The arrow's local position is read before reparenting and written back
                // afterwards, so it keeps the same offset inside whichever row it moves to.
                arrow.transform.parent = playerLines[line].transform;

                // nudge it back into desired positioning
                arrow.transform.localPosition = arrowPos;
              
                arrow.SetActive(true);
            }
            else
                arrow.SetActive(false);
        }
        #endregion

        #region Helpers
        void GetAllLabelsForPanel()
        {
            int count = playerLines.GetLength(0);
            bool bGotHighlightedColor = false;
            bool bGotNormalColor = false;

            // create a lines array with proper len
            _lines = new LeaderboardLine[count];

            // start at first line
            for (int i = 0; i < playerLines.GetLength(0); ++i)
            {
                if (playerLines[i] != null)
                {
                    // we know the line so look at the children
                    for (int j = 0; j < playerLines[i].transform.childCount; ++j)
                    {
                        GameObject goChild = playerLines[i].transform.GetChild(j).gameObject;

                        //see if the object starts with the names we're interested in and assign it
                        if (goChild.name.StartsWith("Label Rank"))
                            _lines[i].rankLabel = goChild.GetComponent<UILabel>();
                        else if (goChild.name.StartsWith("Label name"))
                        {
                            _lines[i].nameLabel = goChild.GetComponent<UILabel>();
                            // Row 5 is the template for the player highlight. Its name colour
                            // becomes the player text colour, and the name colour of the last
                            // other row read becomes the normal text colour.
                            if (i == 5)
                                _playerTextColour = _lines[i].nameLabel.color;
                            else
                                _nonPlayerTextColour = _lines[i].nameLabel.color;
                        }  
                        else if (goChild.name.StartsWith("Label Ave Score"))
                            _lines[i].scoreLabel = goChild.GetComponent<UILabel>();
                        else if (goChild.name.StartsWith("box grey stripe"))
                        {
                            _lines[i].boxGreyStripe = goChild.GetComponent<UIWidget>();

                            // Each stripe colour is taken once: the player's from row 5, and the
                            // normal one from the first other row that has a stripe.
                            if (_lines[i].boxGreyStripe != null && i == 5 && bGotHighlightedColor == false)
                            {
                                bGotHighlightedColor = true;
                                _playerLineColour = _lines[i].boxGreyStripe.color;
                            }
                            else if (_lines[i].boxGreyStripe != null && i != 5 && bGotNormalColor == false)
                            {
                                bGotNormalColor = true;
                                _nonPlayerLineColour = _lines[i].boxGreyStripe.color;
                            }
                        }
                    }
                }
            }
        }

        void CleanLeaderboard()
        {
            foreach (LeaderboardLine l in _lines)
            {
                l.rankLabel.text = string.Empty;
                l.nameLabel.text = string.Empty;
                l.scoreLabel.text = string.Empty;

                // Only stripe colours are reset here; text colours stay as they are until
                // SetLineColour or SetLeaderboardAsLoading changes them.
                l.boxGreyStripe.color = _nonPlayerLineColour; ;
            }

            playerTierAndLeague.text = string.Empty;
            nextLeague.text = string.Empty;
            nextLeagueScore.text = string.Empty;
            prevLeague.text = string.Empty;
            prevLeagueScore.text = string.Empty;

            // The arrow stays hidden until HandleOnChangeLeaderboard places it on the player's
            // row.
            arrow.SetActive(false);
        }
        #endregion
    }
}
