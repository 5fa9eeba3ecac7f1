/*
 * Shows each team's protonivity percentage and respawn time adjustment on the HUD, arranged from
 * the local player's point of view. Build takes the label holder from the same object, subscribes
 * to the stats container's update event and draws once straight away. Each redraw uses the local
 * player's team to decide which team's values go into the ally labels and which into the enemy
 * labels.
 */
using System;
using Simulation;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.UI;

namespace Simulation
{
	sealed class GameStatsHUDDisplay : HUDBehaviourBase
	{
		GameStatsHUDDisplayElements elements;

		[Inject(optional = true)]
		internal GameStatsContainer gameStats { private get; set; }

	    public override void Build()
	    {
		    elements = GetComponent<GameStatsHUDDisplayElements>();
		    gameStats.OnGameStatsUpdated += UpdateDisplay;
		    UpdateDisplay();
		}

		void UpdateDisplay()
		{
			switch (LobbyClientUnity.GetMyTeam())
			{
				case (int)GameTeams.Ally:
				// Team value 250 uses the same layout as an ally player.
				case 250:
					SetProtonivityPercentage(elements.protonivityLabelAlly, gameStats.protonivity[(int)GameTeams.Ally]);
					SetProtonivityPercentage(elements.protonivityLabelEnemy, gameStats.protonivity[(int)GameTeams.Enemy]);
					SetRespawnReduction(elements.respawnLabelAlly, gameStats.respawnReduction[(int)GameTeams.Ally]);
					SetRespawnReduction(elements.respawnLabelEnemy, gameStats.respawnReduction[(int)GameTeams.Enemy]);
					break;
				// For a player on the enemy side the stats are swapped, so the ally labels still
				// show the player's own team.
				case (int)GameTeams.Enemy:
					SetProtonivityPercentage(elements.protonivityLabelAlly, gameStats.protonivity[(int)GameTeams.Enemy]);
					SetProtonivityPercentage(elements.protonivityLabelEnemy, gameStats.protonivity[(int)GameTeams.Ally]);
					SetRespawnReduction(elements.respawnLabelAlly, gameStats.respawnReduction[(int)GameTeams.Enemy]);
					SetRespawnReduction(elements.respawnLabelEnemy, gameStats.respawnReduction[(int)GameTeams.Ally]);
					break;
				// Any other team value shows the placeholders "-100%" and "-0s".
				default:
					SetProtonivityPercentage(elements.protonivityLabelAlly, -1);
					SetProtonivityPercentage(elements.protonivityLabelEnemy, -1);
					SetRespawnReduction(elements.respawnLabelAlly, 0);
					SetRespawnReduction(elements.respawnLabelEnemy, 0);
					break;
			}
		}

		void SetProtonivityPercentage(Text text, float percentage01, string format = "F0")
		{
			if(text == null)
			{
				Utility.Console.LogError(new NullReferenceException("null - no text object was passed"));
				return;
			}

			// percentage01 is a 0..1 fraction: 0.456 becomes 45.6, which format F0 renders as
			// "46%".
			text.text = (percentage01 * 100).ToString(format) + "%";
		}

		void SetRespawnReduction(Text text, int reduction)
		{
			if (text == null) {
				Utility.Console.LogError (new NullReferenceException ("null - no text object was passed"));
				return;
			}

			// Zero and negative values get a minus sign: -5 gives "-5s", 0 gives "-0s" and 3 gives
			// "+3s".
			if (reduction <= 0)
				text.text = string.Format("-{0}s", Mathf.Abs(reduction));
			else
				text.text = string.Format("+{0}s", reduction);
		}
	}
}
