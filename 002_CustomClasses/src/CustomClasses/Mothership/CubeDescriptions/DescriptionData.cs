/*
 * Carries one cube's merged description text, font size and stat name-to-text map, all assigned
 * once in the constructor.
 */
using System.Collections.Generic;

namespace CustomClasses.Mothership.CubeDescriptions
{
    public class DescriptionData
    {
        public readonly string description;
        public readonly int descriptionFontSize;
        /// <summary>
        /// readonly fixes only the reference; the map's entries can still be changed.
        /// </summary>
        public readonly Dictionary<string, string> displayStats;

        public DescriptionData(string description, int descriptionFontSize, Dictionary<string, string> stats)
        {
            this.description = description;
            this.descriptionFontSize = descriptionFontSize;
            this.displayStats = stats;
        }
    }
}
