/*
 * Holds one player's battle stats and decides how their scoreboard row is coloured and ordered
 * relative to the local player. Colours and sort order are recomputed on every call from
 * LobbyClientUnity's local name, team and platoon, so nothing about the viewer is stored.
 * CalculateScore combines the counters into one weighted float.
 */
using UnityEngine;

internal class PlayerBattleScoreData {
    internal enum FriendStatus : sbyte {
        Disabled = -2,
        Self = -1,
        InviteSent = 0,
        NotFriend = 1,
        AlreadyFriends = 127
    }

    private static Color TeamColor = new Color(0.0F, 0.64F, 0.93F);
    private static Color EnemyColor = Color.red;
    private static Color PlatoonColor = new Color(0.05f, 0.987f, 0.01f);

    internal string playerName;

    internal int team;
    internal byte machineId;

    internal int kills;
    internal byte deaths;
    internal byte assists;

    internal uint healCpu;
    internal uint damageCpu;
    internal uint defenseCpu;
    internal uint protectionCpu;
    internal uint protoniumCpu;

    internal byte towersCapturedOrBaseSegments;
    internal uint objective;
    internal ushort scouting;
    /// <summary>
    /// Starts as Disabled until SetFriendStatus changes it.
    /// </summary>
    internal FriendStatus friendStatus = FriendStatus.Disabled;

    public PlayerBattleScoreData(string playerName, int team) {
        this.playerName = playerName;
        this.team = team;
    }

    /// <summary>
    /// Compares display names, so any player whose name equals the local player's name is also
    /// treated as me.
    /// </summary>
    public bool isMe {
        get { return playerName == LobbyClientUnity.PlayerName; }
    }

    /// <summary>
    /// Checks run in order. Self is white and a player with no team is yellow. A spectating viewer
    /// sees Alpha in the Alpha colour and any other team in the Beta colour. Otherwise, teammates
    /// get the Alpha colour, or PlatoonColor when they share the local player's known platoon, and
    /// everyone else gets the Beta colour.
    /// </summary>
    public Color GetBackgroundPlaqueColor() {
        if (isMe) {
            return Color.white;
        }

        if (team == (int)TeamType.None) {
            return Color.yellow;
        }
        if (LobbyClientUnity.GetMyTeam() == (int)TeamType.None) //Spectator
        {
            if (team == (int)TeamId.Alpha) {
                return TeamColourUtility.uiColours[(int)TeamId.Alpha];
            } else {
                return TeamColourUtility.uiColours[(int)TeamId.Beta];
            }
        }
        if (LobbyClientUnity.GetMyTeam() == team) {
            int platoonId = LobbyClientUnity.GetPlatoonId(playerName);

            // Unspecified platoon ids are excluded, so two players who are both outside any
            // platoon are not shown as platoon mates.
            if (platoonId != (int)LobbyIds.PlayerId.Unspecified &&
                platoonId == LobbyClientUnity.GetMyPlatoonId()) {
                return PlatoonColor;
            }

            return TeamColourUtility.uiColours[(int)TeamId.Alpha];
        } else {
            return TeamColourUtility.uiColours[(int)TeamId.Beta];
        }
    }

    public Color GetTextColor() {
        if (isMe) {
            return Color.black;
        }

        return Color.white;
    }

    /// <summary>
    /// Lower values sort first. For example, a viewer on Alpha gets 0 for self, 1 for Alpha players
    /// and 2 for Beta players. A teamless player gets 1 if the viewer is also teamless, otherwise
    /// team + 2. Any other case gives team + 1.
    /// </summary>
    public int GetTeamSortOrder() {
        if (isMe) {
            return 0;
        }

        if (team == (int)TeamType.None) //Spectator
        {
            if (LobbyClientUnity.GetMyTeam() == (int)TeamType.None) {
                return 1;
            }

            return team + 2;
        }

        if (team == (int)TeamId.Alpha || team == (int)TeamId.Beta) {
            if (LobbyClientUnity.GetMyTeam() == (int)TeamId.Alpha) {
                if (team == (int)TeamId.Alpha) {
                    return 1;
                } else {
                    return 2;
                }
            }

            if (LobbyClientUnity.GetMyTeam() == (int)TeamId.Beta) {
                if (team == (int)TeamId.Beta) {
                    return 1;
                } else {
                    return 2;
                }
            }
        }

        return team + 1;
    }

    /// <summary>
    /// The integer terms are summed as ints and then promoted to float when the first CPU term is
    /// added. Example: 2 kills, 1 assist and 1000 damage CPU give 20 + 10 + 100 = 130.
    /// </summary>
    public float CalculateScore() {
        return (
            kills * 10 +
            assists * 10 +
            towersCapturedOrBaseSegments * 15 +
            scouting * 3 +
            healCpu * 0.12f +
            damageCpu * 0.1f +
            defenseCpu * 0.05f +
            protectionCpu * 0.01f +
            protoniumCpu * 0.75f);
    }

    internal void SetFriendStatus(FriendStatus status) {
        friendStatus = status;
    }
}
