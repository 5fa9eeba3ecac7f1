/// <summary>
/// String concatenation helpers; FastConcat also extends string.
/// </summary>
public static class FastConcatUtility
{
    public static string FastConcat(this string first, params string[] rest)
    {
        return first + string.Concat(rest);
    }

    public static string FastConcatLoop(params string[] parts)
    {
        var builder = new System.Text.StringBuilder();

        for (int i = 0; i < parts.Length; i++)
            builder.Append(parts[i]);

        return builder.ToString();
    }
}
