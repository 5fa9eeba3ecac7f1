/// <summary>
/// Whether player input is handled at all; chat, cutscenes and replays switch it off.
/// </summary>
internal sealed class InputController
{
    public bool Enabled { get; set; } = true;
}
