/*
 * Holds the insides material name that pumpkins search for and the single ally material shared by
 * all of them. CleanUp destroys that material and nulls it, so the next ally pumpkin creates a
 * fresh one.
 */
using UnityEngine;

namespace CustomClasses.Seasonal.Halloween
{
    public static class HalloweenPumpkinMaterialCache
    {
        public static readonly string InsidesMaterialName = "Pumpkin_Insides";
        public static Material AllyInsidesMaterial;

        internal static void CleanUp()
        {
            if (AllyInsidesMaterial != null)
            {
                Log("HalloweenPumpkinMaterialCache.CleanUp");
                Object.Destroy(AllyInsidesMaterial);
                AllyInsidesMaterial = null;
            }
        }

        static void Log(string t) { Utility.Console.Log(t); }
    }
}
