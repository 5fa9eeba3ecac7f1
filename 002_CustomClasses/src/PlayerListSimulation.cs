/*
 * Keeps a stacked list of player rows by cloning a template element through an injected factory,
 * placing each clone one offset step below the last, and tracking the clones so they can be
 * recoloured by name or destroyed together. The row count drives both placement and GetMaxOffset,
 * so rows should be added and cleared only through this class.
 */
using Svelto.IoC;
using System;
using UnityEngine;
using System.Collections.Generic;

public sealed class PlayerListSimulation : MonoBehaviour
{
    public PlayerListElementSimulation playerListElement;
    public Vector3 startPos;
    public Vector3 offset;
    [Inject(true)]
    internal IGameObjectFactory gameObjectFactory { private get; set; }

    //--------Private Variables-------//
    private List<PlayerListElementSimulation> playerList = new List<PlayerListElementSimulation>();

    //---------Internal Methods-------//

    internal void AddPlayer(LobbyServiceLayer.PlayerDataDependency player, string filteredRobotName, int premiumBonusAmount, int visiblePlatoonId)
    {
        // The clone goes under the template's own parent; the nth row (zero-based) lands at
        // startPos + n * offset, e.g. the third row at startPos + 2 * offset.
        GameObject newLabel = gameObjectFactory.Build(playerListElement.gameObject);
        newLabel.transform.parent = playerListElement.transform.parent;
        newLabel.transform.localScale = Vector3.one;
        newLabel.transform.localPosition = startPos + (float)playerList.Count * this.offset;
        newLabel.SetActive(true);

        PlayerListElementSimulation simulationElement = newLabel.GetComponent<PlayerListElementSimulation>();
        simulationElement.SetPlayer(player, Mothership.RobotTier.GetRobotTierString(player.tier), filteredRobotName, premiumBonusAmount, visiblePlatoonId);

        playerList.Add(simulationElement);
    }

    public Vector3 GetMaxOffset()
    {
        // Equals the distance from startPos to the slot where the next added row would go.
        return offset * playerList.Count;
    }

    public void ClearList()
    {
        foreach (PlayerListElementSimulation element in playerList)
        {
            Destroy(element.gameObject);
        }
        // Emptying the list makes the next AddPlayer start again at startPos.
        playerList.Clear();
    }

    public void SetPlayerTierLabelColour(string playerName, Color colour)
    {
        foreach (PlayerListElementSimulation element in playerList)
        {
            // Names match ignoring case, and every matching row is changed, so rows with duplicate
            // names are all recoloured; no match does nothing.
            if (element.nameLabel.text.Equals(playerName, StringComparison.OrdinalIgnoreCase))
            {
                element.SetTierLabelColour(colour);
            }
        }
    }

    public void SetPlayerColour(string playerName, Color colour, bool isPremium, bool isMe)
    {
        foreach (PlayerListElementSimulation element in playerList)
        {
            if (element.nameLabel.text.Equals(playerName, StringComparison.OrdinalIgnoreCase))
            {
                element.SetColour(colour, isPremium, isMe);
            }
        }
    }

    public void SetPlayerColour(string playerName, Color colour)
    {
        foreach (PlayerListElementSimulation element in playerList)
        {
            if (element.nameLabel.text.Equals(playerName, StringComparison.OrdinalIgnoreCase))
            {
                element.SetColour(colour);
            }
        }
    }

    public int GetPlayerCount()
    {
        return playerList.Count;
    }
}
