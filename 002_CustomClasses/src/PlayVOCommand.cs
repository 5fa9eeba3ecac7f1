using Simulation;
using Svelto.Command;
using Svelto.IoC;

/// <summary>
/// Plays an audio VO in response to various in-game events
/// </summary>
class PlayVOCommand : ICommand
{
    string _eventName;

    [Inject(true)] internal IVOManager voManager { private get; set; }

    public void InjectAudioEvent(string eventName)
    {
        _eventName = eventName;
    }

    public void Execute()
    {
        // The mute setting is read on every run. InjectAudioEvent must be called before Execute.
        if (Config.Current.Audio.VoiceoverDisabled)
            return;

        voManager.PlayVO(_eventName);
    }
}
