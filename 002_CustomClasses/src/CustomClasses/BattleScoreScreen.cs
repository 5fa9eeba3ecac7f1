/*
 * Shows a scoreboard with one row per player, each cloned from a hidden template row, and keeps
 * the rows in a chosen sort order. AddPlayer, sorting changes and machine changes only set a dirty
 * flag. The next Update, or SetActive when the board is shown, re-sorts the score data and
 * rewrites every row in order, then places the footer and shifts the board. Row i is always filled
 * from scoreData[i] after sorting, so a row's button events carry its display index. The friend
 * handlers use that index to look up the matching player data and pass it on through their own
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CustomClasses.UI.Utils;

namespace CustomClasses
{
    class BattleScoreScreen : MonoBehaviour
    {
        #region Events
        internal event Action OnNewPlayerAdded;
        #endregion

        #region References
        public Transform board;
        public GameObject footer;
        public float rowHeight;
        public BattleScoreScreenRow rowTemplate;
        #endregion

        /// <summary>
        /// Local position of the template row; row i is placed rowHeight * i below it.
        /// </summary>
        Vector3 rowBasePosition;

        /// <summary>
        /// Parallel lists filled together by AddPlayer. Rows keep their order while scoreData is
        /// reordered on each refresh, so the two are paired only by index.
        /// </summary>
        List<BattleScoreScreenRow> rows = new List<BattleScoreScreenRow>();
        List<PlayerBattleScoreData> scoreData = new List<PlayerBattleScoreData>();

        /// <summary>
        /// Set by anything that changes what the board shows; cleared only after UpdateScoreBoard
        /// has run.
        /// </summary>
        bool _isDirty = false;
        BattleScoreSorting currentSorting;
        /// <summary>
        /// True shows the largest values first for numeric columns; name sorting inverts it.
        /// </summary>
        bool _orderByDescending = true;

        #region Initialization
        void Awake()
        {
            // The template stays hidden and only serves as the source for cloned rows, so it never
            // appears as a row itself.
            rowTemplate.gameObject.SetActive(false);
            footer.SetActive(false);
            rowBasePosition = this.rowTemplate.transform.localPosition;
        }
        #endregion

        public void SetActive(bool enabled)
        {
            this.gameObject.SetActive(enabled);

            // Refreshes right away when shown with pending changes, instead of waiting for the
            // next frame's Update.
            if (enabled && this._isDirty)
            {
                Update();
            }
        }

        public void ActivateFooter()
        {
            this.footer.SetActive(true);
        }

        /// <summary>
        /// Shrinks the board for more than twelve players, by up to 0.5 taken from the current
        /// scale. Example: 18 players gives (18 - 12) / 12 = 0.5, times 0.5 = 0.25, so a scale of 1
        /// becomes 0.75; 24 or more players reach the cap of 0.5. The reduction is taken from the
        /// current scale, so each call lowers it again.
        /// </summary>
        internal void UpdateScaling(int playerCount)
        {
            // Started at 12
            if (playerCount > 12)
            {
                float currentScale = this.transform.localScale.x;
                float newScale = currentScale - Mathf.Clamp01((playerCount - 12) / 12f) * 0.5f;
                this.transform.localScale = Vector3.one * newScale;
                Utility.Console.Log($"Updated Scoreboard scale to {newScale} with {playerCount} players");
            }

            Utility.Console.Log($"Keep Scoreboard scale at {this.transform.localScale.x} with {playerCount} players");
        }

        internal void AddPlayer(string name, PlayerBattleScoreData data)
        {
            OnNewPlayerAdded?.Invoke();

            // Clones the template at its world pose, then reparents the clone and copies the local
            // scale so it sits in the same layout as the template.
            BattleScoreScreenRow row = UnityEngine.Object.Instantiate(
                                        original: rowTemplate,
                                        position: rowTemplate.transform.position,
                                        rotation: rowTemplate.transform.rotation) as BattleScoreScreenRow;
            row.transform.SetParent(rowTemplate.transform.parent);
            row.transform.localScale = rowTemplate.transform.localScale;
            // Named by creation count, which does not follow display order after sorting.
            row.name = "RowInstance_" + rows.Count;

            row.OnInviteFriend += HandleFriendInvited;
            row.OnStartFriendChat += HandleStartFriendChat;

            rows.Add(row);
            // Data is appended alongside the row; nothing is drawn until the dirty flag is
            // handled.
            scoreData.Add(data);

            _isDirty = true;
        }

        /// <summary>
        /// idx is the row's display index from the last refresh. It matches the current scoreData
        /// order because both were set in the same pass.
        /// </summary>
        private void HandleStartFriendChat(int idx)
        {
            if (OnFriendChatStarted == null)
                return;

            var data = scoreData[idx];
            if (data == null)
                return;

            OnFriendChatStarted.Invoke(data.playerName, data);
        }

        private void HandleFriendInvited(int idx)
        {
            if (OnFriendInvited == null)
                return;

            var data = scoreData[idx];
            if (data == null)
                return;

            OnFriendInvited.Invoke(data.playerName, data);
        }

        internal event Action<string, PlayerBattleScoreData> OnFriendInvited;
        internal event Action<string, PlayerBattleScoreData> OnFriendChatStarted;

        public void MarkForUpdate() => _isDirty = true;

        void Update()
        {
            if (_isDirty)
            {
                this.UpdateScoreBoard();
                _isDirty = false;
            }
        }

        /// <summary>
        /// Sorts first, then pairs row i with scoreData[i], so display index and data index agree
        /// afterwards.
        /// </summary>
        private void UpdateScoreBoard()
        {
            //Do the sorting
            this.SortPlayerData(this.currentSorting);

            // Handle updating the score board
            int i = 0;
            for (; i < rows.Count; i++)
            {
                var row = rows[i];

                row.Set(scoreData[i], i);
                row.transform.localPosition = rowBasePosition + new Vector3(0f, -rowHeight * i, 0f);
                row.gameObject.SetActive(true);
            }

            // i equals rows.Count here, so the footer lands one rowHeight below the last row; with
            // no rows it takes the template's position.
            var footerPosition = rowBasePosition + new Vector3(0f, -rowHeight * i, 0f);
            footer.transform.localPosition = footerPosition;

            // The board's starting position is captured once, so later shifts are always measured
            // from it and do not add up.
            if (!_basePositionAssigned)
            {
                _basePosition = this.board.transform.localPosition;
                _basePositionAssigned = true;
            }

            // Update header and positioning of elements
            var newPosition = _basePosition + new Vector3(0f, rowHeight * 0.33f * i);
            // The board moves up by a third of a row per player, clamped to between 0 and the
            // screen height. Example: rowHeight 30 with 10 rows raises it by 0.33 * 30 * 10 = 99.
            newPosition.y = Mathf.Clamp(newPosition.y, 0, Screen.height);
            this.board.transform.localPosition = newPosition;
        }

        bool _basePositionAssigned = false;
        Vector3 _basePosition;

        /// <summary>
        /// Rebuilds scoreData as a new sorted list; a sorting value with no case leaves the order
        /// unchanged. OrderBy is stable, so ties keep their previous order.
        /// </summary>
        void SortPlayerData(BattleScoreSorting sorting)
        {
            switch (sorting)
            {
                case BattleScoreSorting.PlayerNames:
                    // The key is the team sort order followed by the name, so players are grouped
                    // by team and then by name. reverseOrder makes this column ascending while the
                    // flag is at its default of true.
                    scoreData = this.Sort(scoreData, x => x.GetTeamSortOrder().ToString() + " " + x.playerName, true).ToList();
                    break;

                case BattleScoreSorting.Assists:
                    scoreData = this.Sort(scoreData, x => x.assists).ToList();
                    break;

                case BattleScoreSorting.Kills:
                    scoreData = this.Sort(scoreData, x => x.kills).ToList();
                    break;

                case BattleScoreSorting.Deaths:
                    scoreData = this.Sort(scoreData, x => x.deaths).ToList();
                    break;

                case BattleScoreSorting.HealCPU:
                    scoreData = this.Sort(scoreData, x => x.healCpu).ToList();
                    break;

                case BattleScoreSorting.DamageCPU:
                    scoreData = this.Sort(scoreData, x => x.damageCpu).ToList();
                    break;

                case BattleScoreSorting.ProtoniumCPU:
                    scoreData = this.Sort(scoreData, x => x.protoniumCpu).ToList();
                    break;

                case BattleScoreSorting.BaseSegments:
                    scoreData = this.Sort(scoreData, x => x.towersCapturedOrBaseSegments).ToList();
                    break;

                case BattleScoreSorting.Scouts:
                    scoreData = this.Sort(scoreData, x => x.scouting).ToList();
                    break;

                case BattleScoreSorting.Objective:
                    scoreData = this.Sort(scoreData, x => x.objective).ToList();
                    break;

                case BattleScoreSorting.Score:
                    // Score is recomputed from the data each time the board refreshes.
                    scoreData = this.Sort(scoreData, x => x.CalculateScore()).ToList();
                    break;
            }
        }

        void ToggleDescending()
        {
            _orderByDescending = !_orderByDescending;

            // With zero or one entry the order cannot change, so no refresh is requested.
            if (scoreData.Count > 1)
                _isDirty = true;
        }

        /// <summary>
        /// Applies the shared direction flag, inverted when reverseOrder is set. Sorting is
        /// deferred until the caller's ToList.
        /// </summary>
        IOrderedEnumerable<TSource> Sort<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector, bool reverseOrder = false)
        {
            bool descending = this._orderByDescending;
            if (reverseOrder)
                descending = !descending;

            if (descending)
            {
                return source.OrderByDescending(keySelector);
            }

            return source.OrderBy(keySelector);
        }

        public void SetSorting(BattleScoreSorting sorting)
        {
            // Choosing the current column again keeps whatever direction the caller has set.
            if (sorting == this.currentSorting)
                return;

            currentSorting = sorting;
            // A newly chosen column always starts descending.
            _orderByDescending = true;

            if (scoreData.Count > 1)
                _isDirty = true;
        }

        /// <summary>
        /// Toggles before SetSorting. A press on the active column flips the direction, while
        /// SetSorting resets a press on a different column to descending. The click pitch is 1.05
        /// for descending and 0.95 for ascending. The int is narrowed to a byte before the enum
        /// cast.
        /// </summary>
        public void OnPressSortingButton(int sorting)
        {
            this.ToggleDescending();
            this.SetSorting((BattleScoreSorting)(byte)sorting);

            if (_orderByDescending)
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 1.05f);
            else
                Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 0.95f);
        }

        #region Close Board
        public void CloseBoard()
        {
            if (OnCloseBoard != null)
                OnCloseBoard();
        }

        public bool IsActive()
        {
            return this.gameObject.activeSelf;
        }

        internal event Action OnCloseBoard;
        #endregion

        #region Sub Game Support
        /// <summary>
        /// Finds the first player whose name matches ignoring case, stores the new machine id and
        /// marks the board for refresh; an unknown name changes nothing.
        /// </summary>
        internal void OnPlayerMachineChanged(string player, byte newMachineId)
        {
            foreach (var data in this.scoreData)
            {
                if (data.playerName.Equals(player, StringComparison.InvariantCultureIgnoreCase))
                {
                    data.machineId = newMachineId;
                    this._isDirty = true;
                    return;
                }
            }
        }
        #endregion
    }
}
