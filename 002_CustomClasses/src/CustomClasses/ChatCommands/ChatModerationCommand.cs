/*
 * Moderation handlers each read the target username from args[0] and pack fields into a PlayerIO
 * message of a fixed type. The message goes to the whisper room through chatController. They
 * return true once the message is handed off, whatever the server does with it. args must hold at
 * least one element, since args[0] is read unconditionally. Field order inside each message must
 * match what the receiving side reads.
 */
using PlayerIOClient;

namespace CustomClasses.ChatCommands
{
    /// <summary>
    /// Chat commands designed for chat moderation purposes in official world.
    /// </summary>
    internal abstract class ChatModerationCommand : ChatCommand
    {

    }

    /// <summary>
    /// Implements /silence and /unsilence chat commands
    /// </summary>
    class ChatCommandSilence : ChatModerationCommand
    {
        /// <summary>
        /// One class serves both directions; the registry creates one instance with true and one
        /// with false.
        /// </summary>
        bool _isSilence;
        internal ChatCommandSilence(bool isSilence)
        {
            _isSilence = isSilence;
        }

        internal override bool Execute(string[] args)
        {
            var username = args[0];

            var msg = Message.Create("Mute");
            msg.Add(username);
            // The flag is sent as the second field so a single message type covers both silencing
            // and lifting it.
            msg.Add(_isSilence);

            chatController.SendMessageToWhisperRoom(msg);
            return true;
        }
    }

    /// <summary>
    /// Implements /suspend and /unsuspend chat commands
    /// </summary>
    class ChatCommandSuspend : ChatModerationCommand 
    {
        bool _isSuspension;
        internal ChatCommandSuspend(bool isSuspension)
        {
            _isSuspension = isSuspension;
        }

        internal override bool Execute(string[] args)
        {
            var username = args[0];
            // The reason is every argument after the username, joined with spaces, and is empty
            // when none are given.
            var reason = CombineArgsPastIndex(args, 1);

            var msg = Message.Create("Suspend");
            msg.Add(username);
            msg.Add(_isSuspension);
            msg.Add(reason);

            chatController.SendMessageToWhisperRoom(msg);
            return true;
        }
    }

    /// <summary>
    /// Implements /warn chat command
    /// </summary>
    class ChatCommandWarn : ChatModerationCommand
    {
        internal override bool Execute(string[] args)
        {
            var username = args[0];
            var reason = CombineArgsPastIndex(args, 1);

            // The warning carries only the username and the reason, without a direction flag.
            var msg = Message.Create("Warn");
            msg.Add(username);
            msg.Add(reason);

            chatController.SendMessageToWhisperRoom(msg);
            return true;
        }
    }

    class ReloadDescriptionsChatCommand : ChatCommand
    {

        internal override bool Execute(string[] args)
        {

            return true;
        }
    }
}
