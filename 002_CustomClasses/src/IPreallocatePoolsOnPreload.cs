/// <summary>
/// Single parameterless call that preallocates pools during preload.
/// </summary>
internal interface IPreallocatePoolsOnPreload
{
    void PreallocatePools();
}
