using System;
using System.Collections;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// The summary of the last battle's rewards: outcome, robot points and tech points earned and
    /// what they were earned for. It opens and closes with its own animations, and hands itself to
    /// the LevelRewardsController once injected.
    /// </summary>
    public sealed class LevelRewardsWidget : MonoBehaviour, IInitialize
    {
        public string openingAnimationName = "Level_Rewards_Open";
        public string closingAnimationName = "Level_Rewards_Close";

        public UILabel resultLabel;
        public UILabel robotPointsLabel;
        public UILabel techPointsLabel;
        public UILabel destroyedCubesLabel;
        public UILabel healedCubesLabel;
        public UILabel defendLabel;
        public UILabel protectionLabel;
        public UILabel destroyedProtoniumLabel;
        public UILabel killsLabel;
        public UILabel assistsLabel;
        public UILabel healingAssistsLabel;
        public UILabel scoutingLabel;
        public UILabel spottingLabel;
        public UILabel baseCaptureLabel;
        public UILabel underdogLabel;
        public UILabel premiumPlayersLabel;
        public UILabel tierLabel;
        public GameObject firstWinObject;
        public GameObject rankedObject;
        public GameObject[] teamBaseModeOnly = new GameObject[0];

        [Inject(true)]
        internal LevelRewardsController levelRewardsController { private get; set; }

        public void OnDependenciesInjected()
        {
            levelRewardsController.levelRewardsWidget = this;
        }

        public void SetValues(ResultType result, uint robotPoints, uint destroyedCubesCpu, uint healedCubesCpu, uint defendCpu, uint protectionCpu,
                              uint killCount, uint assistCount, uint healingAssistCount, uint scoutingCount, uint spottingCount, uint baseCaptureCount,
                              uint underdogBonus, uint techPoints, bool firstWin, bool wasRanked, uint premiumPlayersInGame, string robotTier,
                              uint destroyedProtoniumCpu, GameModeType gameModeType)
        {
            resultLabel.text = result.ToString().ToUpper();
            robotPointsLabel.text = robotPoints.ToStringWithSpacing();
            techPointsLabel.text = techPoints.ToStringWithSpacing();
            destroyedCubesLabel.text = destroyedCubesCpu.ToStringWithSpacing();
            healedCubesLabel.text = healedCubesCpu.ToStringWithSpacing();
            defendLabel.text = defendCpu.ToStringWithSpacing();
            protectionLabel.text = protectionCpu.ToStringWithSpacing();
            destroyedProtoniumLabel.text = destroyedProtoniumCpu.ToStringWithSpacing();
            killsLabel.text = killCount.ToStringWithSpacing();
            assistsLabel.text = assistCount.ToStringWithSpacing();
            healingAssistsLabel.text = healingAssistCount.ToStringWithSpacing();
            scoutingLabel.text = scoutingCount.ToStringWithSpacing();
            spottingLabel.text = spottingCount.ToStringWithSpacing();
            baseCaptureLabel.text = baseCaptureCount.ToStringWithSpacing();
            underdogLabel.text = underdogBonus.ToStringWithSpacing();
            premiumPlayersLabel.text = premiumPlayersInGame.ToStringWithSpacing();
            tierLabel.text = robotTier;
            firstWinObject.SetActive(firstWin);
            rankedObject.SetActive(wasRanked);

            // Base capture and protonium rows only mean something in modes with team bases.
            bool hasTeamBases = GameModeUtil.HasTeamBases(gameModeType);
            for (int i = 0; i < teamBaseModeOnly.Length; i++)
                teamBaseModeOnly[i].SetActive(hasTeamBases);
        }

        public void PlayShowAnimations()
        {
            gameObject.SetActive(true);
            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuIn");
            GetComponent<Animation>().Play(openingAnimationName);
        }

        /// <summary>
        /// onEnd runs when the closing clip has played to its end.
        /// </summary>
        public void PlayHideAimations(Action onEnd)
        {
            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_BonusMenuOut");
            Animation animation = GetComponent<Animation>();
            animation.Play(closingAnimationName);
            StartCoroutine(WaitForHideAnimationEnd(animation[closingAnimationName].length, onEnd));
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        IEnumerator WaitForHideAnimationEnd(float length, Action onEnd)
        {
            yield return new WaitForSeconds(length);
            if (onEnd != null)
                onEnd();
        }
    }
}
