using System;
using System.Collections.Generic;
using System.Linq;
using Svelto.Context;
using UnityEngine;
using Console = Utility.Console;

namespace CustomClasses.Mothership.CubeDescriptions
{
    class CubeDescriptionManager : IWaitForFrameworkInitialization
    {

        public static string DescriptionDataFolder
        {
            get
            {
                var fullPath = AssetsFolder.path + "/Data/Descriptions";
                if (!System.IO.Directory.Exists(fullPath))
                {
                    System.IO.DirectoryUtil.CreateDirectoryAndLog(fullPath);
                }
                return fullPath;
            }
        }
        
        public void OnFrameworkInitialized()
        {
            //try to create an example file automatically
            var examplePath = AssetsFolder.path + "/example_descriptions.xml";
            // Rewritten on every initialization.
            DescriptionDataFile.CreateExampleFile(examplePath);

            //stealing data from loading service to save memory
            var cachedLoadedData = DescriptionDataCache.cachedData;
            // Cleared after reading; a second initialization would fail on null.
            DescriptionDataCache.cachedData = null;

            //make the builder for each cube
            var per_cube_builders = new Dictionary<uint, Builder>();

            //retrieve actual data
            foreach (var file in cachedLoadedData)
            {
                foreach (var id in file.CubeIds)
                {
                    Builder builder;
                    if (!per_cube_builders.TryGetValue(id, out builder))
                    {
                        builder = new Builder();
                        per_cube_builders[id] = builder;
                    }

                    //process one file
                    builder.TrySetDescription(file.Description, file.DescriptionFontSize, file.Priority);
                    // Throws if a file deserialized with a null DisplayStats list.
                    foreach (var stat in file.DisplayStats){
                        builder.TryAddStat(stat, file.Priority);
                    }
                }
            }
            
            //turn builder into real stats
            foreach (var pair in per_cube_builders)
            {
                var id = pair.Key;
                var builder = pair.Value;
                var descData = builder.Build();
                // One immutable-by-convention record per cube, built after all files are merged.
                _perCubeDescriptionData[(CubeTypeID)id] = descData;
            }
        }

        //cube description data is specific to this class
        private Dictionary<CubeTypeID, DescriptionData> _perCubeDescriptionData = new Dictionary<CubeTypeID, DescriptionData>();
        
        /// <summary>
        /// Read-only access do not modify contents of returned DescriptionData
        /// </summary>
        public DescriptionData GetData(CubeTypeID cubeId)
        {
            DescriptionData ret;
            if (_perCubeDescriptionData.TryGetValue(cubeId, out ret))
            {
                return ret;
            }

            return null;
        }

        //Builder is a simple helper class that can keep track of settings priorities
        private class Builder
        {
            public string description;
            /// <summary>
            /// Starts at the minimum so any first description wins, except one at int.MinValue
            /// itself.
            /// </summary>
            public int descriptionPriority = int.MinValue;
            public int descriptionFontSize = -1;

            public Dictionary<string, DescriptionDataFile.CubeStat> stats = new Dictionary<string, DescriptionDataFile.CubeStat>();
            public Dictionary<string, int> statPriorities = new Dictionary<string, int>();

            public bool TrySetDescription(string description, int descFontSize, int priority)
            {
                //no null or empty descriptions
                if (string.IsNullOrEmpty(description)) return false;

                //do not allow multiple entries with same or lower priority
                if (priority <= descriptionPriority) return false;

                //successful set
                this.description = description;
                this.descriptionFontSize = descFontSize;
                this.descriptionPriority = priority;
                return true;
            }


            public bool TryAddStat(DescriptionDataFile.CubeStat stat, int priority)
            {
                // new stat case and trivial done case
                int existingPriority;
                // Stats are keyed by name, so a higher-priority file overrides only the stats it
                // names.
                bool priorityFound = statPriorities.TryGetValue(stat.Name, out existingPriority);
                if (!priorityFound)
                {
                    SetStat(stat, priority);
                    return true;
                }
                else
                {
                    //do not allow multiple entries with same or lower priority
                    if (priority <= existingPriority) return false;

                    //successful set
                    SetStat(stat, priority);
                    return true;
                }
            }

            private void SetStat(DescriptionDataFile.CubeStat stat, int priority)
            {
                stats[stat.Name] = stat;
                statPriorities[stat.Name] = priority;
            }

            public DescriptionData Build()
            {
                var dict = new Dictionary<string, string>();

                foreach (var stat in stats.Values)
                {
                    //skip fancy case
                    if (stat.IsSeparator)
                    {
                        // Separators store a marker string instead of their value.
                        dict[stat.Name] = "%SEPARATOR%";
                        continue;
                    }
                    dict[stat.Name] = stat.Value;
                }

                // Description may be null and font size -1 when no file set them.
                return new DescriptionData(description, descriptionFontSize, dict);
            }
        }
    }
}
