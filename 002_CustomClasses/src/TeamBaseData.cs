/*
 * Serializable team base values: a protonium health amount and a neutral scalar defaulting to 1.
 */
using System;

[Serializable]
internal sealed class TeamBaseData
{
    public int protoniumHealth;
    public float neutralProtoniumHealthScalar = 1f;
}
