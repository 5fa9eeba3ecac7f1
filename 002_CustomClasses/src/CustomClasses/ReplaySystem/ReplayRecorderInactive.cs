#nullable disable warnings
using CustomClasses.ReplaySystem.Events;
using Svelto.Context;
using Utility;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Used just to avoid getting Nullrefs when injecting IReplayRecorder
    /// </summary>
    internal class ReplayRecorderInactive : IReplayRecorder, IWaitForFrameworkInitialization
    {
        public bool IsRecording => false;

        private ReplayCameraData _camData = new ReplayCameraData(true);
        public ReplayCameraData CameraData => _camData;
        public IReplayMetadataRecorder MetadataRecorder => null;
        public void OnFrameworkInitialized()
        {
            // Send it here instead of submitting it from 'StartGameReplay'
            // It's because we need to be confident, replay Recorder is only made with 'IWaitForFrameworkInit'
            // which is set up when InstantiateEntitiesInFactories in MainGame scene is all done
            // thus 'SubmitStatus' sent here is delayed enough to avoid race conditions
            if (WorldSwitching.GetGameState() != GameState.SimulationReplay)
            {
                // We send the disabled status, so we don't freeze at the loading screen if player tries to
                // watch a Replay and ends up in battle instead (or disable it on their own)
                ReplayManager.SubmitStatus(ReplayStatus.Disabled);
            }
        }

        public void RecordEvent(ReplayEvent ev, int overridePlayTick = -1)
        {
            Console.LogWarning("[ReplayRecorderInactive] RecordEvent shouldn't be called when not recording. " +
                               "Please check 'IsRecording' first before calling RecordEvent");
        }

        public void RecordRemotePlayerMotion(int playerId, MachineMotionDependency motion)
        {
            Console.LogWarning("[ReplayRecorderInactive] RecordEvent shouldn't be called when not recording. " +
                               "Please check 'IsRecording' first before calling RecordRemotePlayerMotion");
        }

        public void StopRecording()
        {
            Console.LogWarning("[ReplayRecorderInactive] EndRecording shouldn't be called when not recording. " +
                               "Please check 'IsRecording' first before calling EndRecording");
        }
    }
}
