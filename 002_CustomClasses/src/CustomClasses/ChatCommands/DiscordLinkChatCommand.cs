/*
 * Looks up an invite URL from server environment values and opens it in the browser. A missing,
 * empty or "none" value is reported in chat and returns false. Any exception is caught, logged and
 * also returns false.
 */
using System;
using UnityEngine;

namespace CustomClasses.ChatCommands
{
    /// <summary>
    /// Opens Discord invite link
    /// </summary>
    class DiscordLinkChatCommand : ChatCommand
    {
        internal override bool Execute(string[] args)
        {
            try
            {
                string discordLink;
                ServEnv.TryGetValue("DiscordInviteUrl", out discordLink);

                // The "none" check ignores case, so the server can switch the command off without
                // removing the key.
                if (string.IsNullOrEmpty(discordLink) || discordLink.EqualsIgnoreCase("none"))
                {
                    chatController.LogDebugMessage("[ff0000]Cannot open Discord invite link - Discord link not found.");

                    return false;
                }

                Utility.Console.SystemLog("Opening Discord invite link: " + discordLink);

                chatController.LogDebugMessage("[00ff00]Opening Discord invite link in your browser.");

                Application.OpenURL(discordLink);

                return true;
            }
            catch (Exception e)
            {
                chatController.LogDebugMessage("[ff0000]Cannot open Discord invite link - an error occured.");
                Utility.Console.LogError(e);

                return false;
            }
        }
    }
}
