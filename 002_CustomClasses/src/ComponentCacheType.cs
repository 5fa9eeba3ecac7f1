/// <summary>
/// Byte-backed, with two values. GetComponentInChildren is the default.
/// </summary>
internal enum ComponentCacheType : byte
{
    GetComponentInChildren = 0,
    GetComponent = 1,
}
