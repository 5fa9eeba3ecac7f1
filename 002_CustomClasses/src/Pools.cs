/// <summary>
/// Two pool kinds: colliders at zero and impact audio at one.
/// </summary>
internal enum Pools
{
    Colliders,
    ImpactAudio
}
