/*
 * Maps typed command names to handler objects and gives handlers a shared helper for rebuilding
 * free-text arguments. The registry constructor creates all handlers, some under two alias names
 * sharing one instance. OnFrameworkInitialized then injects each handler through the container,
 * which fills chatController. Handlers therefore depend on that callback having run before Execute
 * is called.
 */
using Svelto.Context;
using Svelto.IoC;
using System.Collections.Generic;

namespace CustomClasses.ChatCommands
{
    /// <summary>
    /// Abstract class for chat commands
    /// </summary>
    internal abstract class ChatCommand
    {
        [Inject(true)]
        protected ChatController chatController { get; private set; }

        internal abstract bool Execute(string[] args);

        /// <summary>
        /// Joins args from startIdx onward with single spaces. For ["bob","spam","links"] and
        /// startIdx 1, the loop builds "spam links " and the trim yields "spam links". A startIdx
        /// at or past the end returns an empty string.
        /// </summary>
        protected string CombineArgsPastIndex(string[] args, int startIdx = 0)
        {
            var combined = string.Empty;

            for (int i = startIdx, count = args.Length; i < count; i++)
            {
                combined += args[i] + " ";
            }

            if (combined.Length == 0)
            {
                return combined;
            }

            // Reaching here means at least one argument was appended, so there is always a
            // trailing space to drop.
            return combined.Substring(0, combined.Length - 1); // -1 for trailing space added in the loop
        }
    }

    /// <summary>
    /// Registers and stores all implemented chat command classes
    /// </summary>
    internal class ChatCommandRegistry : IWaitForFrameworkInitialization
    {
        /// <summary>
        /// Keys are compared with the dictionary's default comparer, so lookup is case-sensitive.
        /// </summary>
        Dictionary<string, ChatCommand> _cmdDict = new Dictionary<string, ChatCommand>();
        private IContainer _container;

        internal ChatCommandRegistry(IContainer container)
        {
            _container = container;

            // An exception from any one registration skips every registration after it.
            try
            {
                // Moderation commands
                RegisterCommand("warn", new ChatCommandWarn());

                RegisterCommand("silence", new ChatCommandSilence(true));
                RegisterCommand("unsilence", new ChatCommandSilence(false));

                RegisterCommand("suspend", new ChatCommandSuspend(true));
                RegisterCommand("unsuspend", new ChatCommandSuspend(false));

                // Discord link command
                var dcCommand = new DiscordLinkChatCommand();
                RegisterCommand("discord", dcCommand);
                RegisterCommand("dc", dcCommand);

                // Replay command
                var replayCommand = new ReplayChatCommand();
                RegisterCommand("play", replayCommand);
                RegisterCommand("replay", replayCommand);
            }
            catch (System.Exception e)
            {
                Utility.Console.LogError(new System.Exception($"[{GetType().Name}] An error occured while registering chat commands.", e));
            }
        }

        private void RegisterCommand(string commandName, ChatCommand command)
        {
            // On a duplicate name the first registration is kept and the new one is only logged.
            if (_cmdDict.ContainsKey(commandName))
            {
                Utility.Console.LogError($"[{GetType().Name}] Failed to register chat command `{commandName}` - command with the same name is already registred");
                return;
            }

            _cmdDict[commandName] = command;
        }

        internal bool TryGetChatCommand(string commandName, out ChatCommand command)
        {
            return _cmdDict.TryGetValue(commandName, out command);
        }

        public void OnFrameworkInitialized()
        {
            // Inject into all added chat command classes
            var enumerator = _cmdDict.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // An instance registered under two aliases is injected once per alias.
                _container.Inject(enumerator.Current);
            }
        }
    }
}
