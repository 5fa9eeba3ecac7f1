/*
 * Shows two team scores as numbers and fill bars against the match's target score, fed by
 * IScoreController listeners. Once the local player's id is registered, scores are remapped so the
 * local team always uses slot 0 and any other team uses slot 1.
 */
namespace CustomClasses.UI
{
    using Svelto.IoC;
    using UnityEngine;
    using UnityEngine.UI;

    internal sealed class TdmScoresWidget : HUDBehaviourBase, IInitialize
    {
        [Inject]
        private PlayerTeamsContainer teamsContainer { get; set; }

        [Inject]
        private IScoreController _scoreController { get; set; }

        private uint _scoreTarget = 10U;       // Must start > 0, avoids divide-by-zero errors.

        public Image[] _teamSliders;
        public Text[] _teamDisplays;
        public Text[] _teamPercentagesDisplays;
        public Text[] _targetScoreDisplays;

        public void OnDependenciesInjected()
        {
            _scoreController.AddListener(SetTeamScore);
            _scoreController.AddTargetScoreListener(OnTargetChanged);

            // Set static text
            foreach (var targetScoreDisplay in _targetScoreDisplays)
            {
                if (targetScoreDisplay != null)
                {
                    targetScoreDisplay.text = "Playing to:\n???";
                }
            }

            // Shows the placeholder target and zero scores in both slots until the controller
            // reports real values.
            SetTargetScore(null);
            SetTeamScore(0, 0);
            SetTeamScore(1, 0);

            // Colours go by slot, so after remapping, slot 0 always gets the first UI team colour.
            _teamSliders[0].color = TeamColourUtility.uiColours[0];
            _teamSliders[1].color = TeamColourUtility.uiColours[1];
        }

        private void OnTargetChanged(uint scoreTarget)
        {
            SetTargetScore(scoreTarget);
        }
        /// <summary>
        /// Null keeps the previous target but shows ??? on every display. A value replaces the
        /// target and is shown with spacing.
        /// </summary>
        private void SetTargetScore(uint? scoreTarget)
        {
            if (scoreTarget != null)
                _scoreTarget = scoreTarget.Value;

            foreach (var targetScoreDisplay in _targetScoreDisplays)
            {
                if (targetScoreDisplay != null)
                {
                    if (scoreTarget == null)
                    {
                        targetScoreDisplay.text = "TARGET:\n???";
                    }
                    else
                    {
                        targetScoreDisplay.text = "TARGET:\n" + TextFormattingUtility.ToStringWithSpacing(scoreTarget.Value);
                    }
                }
            }
        }

        private void SetTeamScore(int teamId, uint teamScore)
        {
            // Before the local player's id is registered, the raw team id is used directly as the
            // slot index.
            if(teamsContainer.OwnIdIsRegistered())
            { 
                int localTeam = teamsContainer.GetPlayerTeam(TargetType.Player,teamsContainer.localPlayerId);
                // Example: if the local team is 1, a score for team 1 goes to slot 0 and a score
                // for team 0 goes to slot 1.
                if (teamId == localTeam)
                {
                    teamId = 0;
                }
                else
                {
                    teamId = 1;
                }
            }
            
            int swappedTeamId = teamId;

            var scoreDisplay = _teamDisplays[swappedTeamId];
            if (scoreDisplay != null)
            {
                scoreDisplay.text = TextFormattingUtility.ToStringWithSpacing(teamScore);
            }

            var targetSlider = _teamSliders[swappedTeamId];
            if (targetSlider != null)
            {
                targetSlider.fillAmount = GetScoreRatio(teamScore);
            }
        }

        private float GetScoreRatio(uint score)
        {
            // The fill is score over target, clamped to 0..1: 7 of 10 gives 0.7, and 15 of 10
            // gives 1.
            return Mathf.Clamp01(score / (float)_scoreTarget);
        }

        private void OnDestroy()
        {
            // Listeners are removed only if the controller was injected.
            if (_scoreController != null)
            {
                _scoreController.RemoveListener(SetTeamScore);
                _scoreController.RemoveTargetScoreListener(OnTargetChanged);
            }
        }
    }
}
