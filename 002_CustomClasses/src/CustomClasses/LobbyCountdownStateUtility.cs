/*
 * Extension method that turns a lobby countdown state into display text. None gives "?" and
 * WaitingForPlayers gives italic-marked text; any other state is logged as an error and also shown
 * as "?".
 */
using System;
using UnityEngine;

namespace CustomClasses
{
    static class LobbyCountdownStateUtility
    {
        public static string GetText(this LobbyCountdownStateEnum state)
        {
            switch (state)
            {
                case LobbyCountdownStateEnum.None:
                {
                    return "?";
                }
                case LobbyCountdownStateEnum.WaitingForPlayers:
                {
                    return "[i]Waiting for Players[/i]";
                }
            }
            Utility.Console.LogError(string.Format("Unknown text for LobbyCountdownStateEnum: {0}", state));
            return "?";
        }
    }
}
