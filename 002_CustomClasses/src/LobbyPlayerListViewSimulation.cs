/*
 * Places each added player in the own-team or enemy list and colours the entry by role and by
 * whether the player's name is registered in the injected names container. The premium summary
 * panel is always kept hidden.
 */
using LobbyServiceLayer;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The client implementation of LobbyPlayerListView.
/// 
/// Each player may be present or absent and there is a different colour to represent
/// each state. 
/// 
/// </summary>
public sealed class LobbyPlayerListViewSimulation : LobbyPlayerListView
{
    [Inject(true)]
	internal PlayerNamesContainer playerNamesContainer 																																							{ private get; set; }

	internal override void AddPlayer(LobbyServiceLayer.PlayerDataDependency player , int premiumBonusAmount, int visiblePlatoonId)
	{
		var isMe = this.IsMe(player.playerName);
		var isTeam = this.IsMyTeam(player.teamId);
		// Only other players' robot names go through the profanity filter; the local player's own
		// robot name is shown as given.
		var cleanedString = this.profanityFilter.FilterString(player.robotName);

        // The local player is tested before team membership, so it gets the me colours rather than
        // the team colours.
        if (isMe)
        {
            myTeam.AddPlayer(player, player.robotName, premiumBonusAmount, visiblePlatoonId);
			// A name registered in the container counts as present; an unregistered name gets the
			// absent colour of the same role.
			if (playerNamesContainer.IsNameRegistered(player.playerName))
			{
				myTeam.SetPlayerColour(player.playerName, mePresentColour, player.isPremium, isMe);
			}
			else
			{
				myTeam.SetPlayerColour(player.playerName, meAbsentColour, player.isPremium, isMe);
			}
        }
        else if (isTeam)
		{
			myTeam.AddPlayer(player, cleanedString, premiumBonusAmount, visiblePlatoonId);
			if (playerNamesContainer.IsNameRegistered(player.playerName))
			{
				myTeam.SetPlayerColour(player.playerName, teamPresentColour, player.isPremium, isMe);
			}
			else
			{
				myTeam.SetPlayerColour(player.playerName, teamAbsentColour, player.isPremium, isMe);
			}
		}
		else
		{
			// Anyone not the local player and not on the local team lands here.
			enemyTeam.AddPlayer(player, cleanedString, premiumBonusAmount, visiblePlatoonId);
			if (playerNamesContainer.IsNameRegistered(player.playerName))
			{
				enemyTeam.SetPlayerColour(player.playerName, enemyPresentColour, player.isPremium, isMe);
			}
			else
			{
				enemyTeam.SetPlayerColour(player.playerName, enemyAbsentColour, player.isPremium, isMe);
			}
		}
    }

    // for the purposes of the simulation we want no premium summaries even when premium
    protected override void UpdatePremiumSummaryPanel(bool amIPremium)
    {
        // Hidden whatever amIPremium says.
        this.premiumSummaryPanel.SetActive(false);
    }

}
