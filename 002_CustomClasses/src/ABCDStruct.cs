/// <summary>
/// Four unsigned 32-bit fields, laid out sequentially in the order A, B, C, D.
/// </summary>
internal struct ABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
