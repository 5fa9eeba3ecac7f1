/*
 * Serializable generic pair that holds a public Key field and a public Value field.
 */
using System;

[Serializable]
public struct KeyValueSerialization<TKey, TVal>
{
    public TKey Key;
    public TVal Value;
}
