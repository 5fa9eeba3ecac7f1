/// <summary>
/// Names seven curve kinds, numbered zero through six in declaration order.
/// </summary>
public enum InterpollationCurve
{
    InverseLinear,
    InverseSine,
    InverseSquare,
    SharpInverseSquare,
    Linear,
    Square,
    FastIncrease
}
