namespace Simulation
{
    /// <summary>
    /// Value at x of the polynomial through the points (xs[i], ys[i]); the xs must differ.
    /// </summary>
    internal static class LagrangeInterpolate
    {
        public static float Interpolate(float[] xs, float[] ys, float x)
        {
            float result = 0f;
            for (int i = 0; i < xs.Length; i++)
            {
                float term = ys[i];
                for (int j = 0; j < xs.Length; j++)
                {
                    if (j != i)
                        term *= (x - xs[j]) / (xs[i] - xs[j]);
                }
                result += term;
            }
            return result;
        }
    }
}
