using System;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// The lobby screen that lists both teams before a battle. Subclasses decide how each player is
/// shown; the base knows who the local player and team are and holds the two lists and colours.
/// </summary>
public abstract class LobbyPlayerListView : MonoBehaviour
{
	public PlayerListSimulation myTeam;
	public PlayerListSimulation enemyTeam;
	public GameObject premiumSummaryPanel;

	public Color mePresentColour = Color.white;
	public Color meAbsentColour = Color.grey;
	public Color teamPresentColour = Color.green;
	public Color teamAbsentColour = Color.grey;
	public Color enemyPresentColour = Color.red;
	public Color enemyAbsentColour = Color.grey;

	[Inject(true)]
	internal ProfanityFilter profanityFilter { get; set; }

	/// <summary>
	/// The battle's loading screen is this object: the multiplayer GUI flow reads it when the battle's context is built.
	/// </summary>
	void Awake()
	{
		Simulation.InitialMultiplayerSimulationGUIFlow.loadingScreen = gameObject;
	}

	internal abstract void AddPlayer(LobbyServiceLayer.PlayerDataDependency player, int premiumBonusAmount, int visiblePlatoonId);

	protected virtual void UpdatePremiumSummaryPanel(bool amIPremium)
	{
		premiumSummaryPanel.SetActive(amIPremium);
	}

	/// <summary>
	/// True while the screen is shown.
	/// </summary>
	public bool IsOpen()
	{
		return gameObject.activeInHierarchy;
	}

	protected bool IsMe(string playerName)
	{
		return string.Equals(playerName, LobbyClientUnity.PlayerName, StringComparison.OrdinalIgnoreCase);
	}

	protected bool IsMyTeam(int teamId)
	{
		return teamId == LobbyClientUnity.GetMyTeam();
	}
}
