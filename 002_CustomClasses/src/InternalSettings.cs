/// <summary>
/// One static mutable flag shared by every caller, false until something sets it.
/// </summary>
internal static class InternalSettings
{
    public static bool UseCompressedMachineFormat;
}
