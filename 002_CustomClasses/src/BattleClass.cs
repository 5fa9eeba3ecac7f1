/// <summary>
/// Maps a tier to one of two battle classes given by inclusive ranges 1–3 and 4–10; a tier outside
/// both, such as 0 or 11, falls into the last class, so GetBoundaries(11) returns {4, 10}.
/// </summary>
internal static class BattleClass
{
    private static uint[][] _tierDefinitions = new uint[][]
    {
        new uint[] { 1U, 3U },
        new uint[] { 4U, 10U }
    };
    
    public static int NumBattleClasses {
        get {
            return _tierDefinitions.Length;
        }
    }

    public static uint[] GetBoundaries(uint tier)
    {
        return _tierDefinitions[GetTierIndexForTier(tier)];
    }

    public static uint GetTierIndexForTier(uint tier)
    {
        for (uint num = 0U; num < _tierDefinitions.Length; num += 1U)
        {
            if (tier >= _tierDefinitions[(int)num][0] && tier <= _tierDefinitions[(int)num][1])
            {
                return num;
            }
        }
        return (uint)(_tierDefinitions.Length - 1);
    }
}
