/*
 * Plays a replay file named in chat, and only while in the Mothership. All arguments are joined
 * into a file name, the replay extension is added if missing, and the path is resolved in a
 * Replays folder. If the file exists, playback starts from a coroutine after two end-of-frame
 * waits.
 */
using CustomClasses.ReplaySystem;
using System.Collections;
using System.IO;
using UnityEngine;
using Svelto.IoC;

namespace CustomClasses.ChatCommands
{
    class ReplayChatCommand : ChatCommand
    {
        [Inject(true)]
        private ReplayManager replayManager { get; set; }

        internal override bool Execute(string[] args)
        {
            if (WorldSwitching.GetGameState() != GameState.Mothership)
            {
                chatController.LogDebugMessage("[ff0000]Replays can only be played while inside the Mothership.");
                return false;
            }

            var fileName = CombineArgsPastIndex(args);

            // "match1" becomes "match1.rc15replay"; a name already ending in the extension is left
            // unchanged.
            if (!fileName.EndsWith(".rc15replay"))
            {
                fileName += ".rc15replay";
            }

            // Strips the last path segment of the data folder. For "C:/Game/Game_Data" this gives
            // "C:/Game/Replays/".
            string parentDir = Application.dataPath.Remove(Application.dataPath.LastIndexOf('/')) + "/Replays/";

            var filePath = parentDir + fileName;
            Utility.Console.Log("Try playing replay from command: " + filePath);

            if (!File.Exists(filePath))
            {
                Utility.Console.LogWarning("Could not find replay file: " + filePath);
                chatController.LogDebugMessage("[ff0000]Could not find replay file. Make sure it's in the [b]Replays[/b] folder.");
                return false;
            }

            // Returns true as soon as the task is scheduled, before the replay actually starts.
            TaskRunner.Instance.Run(StartReplayTask(filePath));
            return true;
        }

        IEnumerator StartReplayTask(string filePath)
        {
            // If not yielding a frame, the replay could start before cubes are included for example
            yield return WaitCache.WaitForEndOfFrame();
            yield return WaitCache.WaitForEndOfFrame();

            replayManager.PlayReplay(filePath);
        }
    }
}
