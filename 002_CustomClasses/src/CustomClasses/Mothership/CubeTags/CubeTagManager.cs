/*
 * Builds a list of tag names for each cube from the files the loader left in TagDataCache, then
 * answers queries by substring or exact name, including which cube ids carry a tag.
 * OnFrameworkInitialized must run after loading because it takes and clears that cache. A separate
 * flag list remembers the full tag last chosen for each search key, which CompareAndSetFlagTags
 * checks and updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Svelto.Context;
using Svelto.DataStructures;
using UnityEngine;
using Console = Utility.Console;

namespace CustomClasses.Mothership.CubeTags
{
    class CubeTagManager : IWaitForFrameworkInitialization
    {

        /// <summary>
        /// Creates the Data/Tags folder under AssetsFolder.path on first access, so the loader's
        /// directory scan has a folder to read.
        /// </summary>
        public static string TagDataFolder
        {
            get
            {
                var fullPath = AssetsFolder.path + "/Data/Tags";
                if (!System.IO.Directory.Exists(fullPath))
                {
                    System.IO.DirectoryUtil.CreateDirectoryAndLog(fullPath);
                }
                return fullPath;
            }
        }
        
        /// <summary>
        /// priority is decremented for each cube id, so a file with priority 10 and ids A, B and C
        /// gives A 10, B 9 and C 8. This ranks earlier ids higher in GetCubeTypeIDsWithTagSorted.
        /// </summary>
        public void OnFrameworkInitialized()
        {
	        //try to create an example file automatically
            var examplePath = AssetsFolder.path + "/example_tag.xml";
            TagDataFile.CreateExampleFile(examplePath);

            //stealing data from loading service to save memory
            var cachedLoadedData = TagDataCache.cachedData;
            // The cache is read once; after this it holds null.
            TagDataCache.cachedData = null;

            //retrieve actual data
            foreach (var file in cachedLoadedData)
            {
                var priority = file.priority;
                foreach (var id in file.CubeIds)
                {
                    //process one tag
                    TryAddTag(file.TagName, priority--, id, _perCubeTagData);
                }
            }
        }

        /// <summary>
        /// One tag on one cube: the file's name and the priority worked out for that cube.
        /// </summary>
        private class CubeTagData
        {
            public int priority;
            public string name;

            public CubeTagData(int priority, string name)
            {
                this.priority = priority;
                this.name = name;
            }
        }

        //cube tag data is specific to this class
        private Dictionary<CubeTypeID, FasterList<CubeTagData>> _perCubeTagData = new Dictionary<CubeTypeID, FasterList<CubeTagData>>();

        /// <summary>
        /// Appends without checking for an existing entry, so the same name can appear more than
        /// once on a cube.
        /// </summary>
        private bool TryAddTag(string tag, int priority, uint id, Dictionary<CubeTypeID, FasterList<CubeTagData>> _perCubeTagData)
        {
            //no null or empty tags
            if (string.IsNullOrEmpty(tag)) return false;

            if (_perCubeTagData.ContainsKey((CubeTypeID)id))
            {
	            _perCubeTagData[(CubeTypeID)id].Add(new CubeTagData(priority, tag));
            }
            else
            {
	            _perCubeTagData[(CubeTypeID)id] = new FasterList<CubeTagData>();
	            _perCubeTagData[(CubeTypeID)id].Add(new CubeTagData(priority, tag));
            }

            return true;
        }


        //data preparation per tag
        FasterList<string> flagTags = new FasterList<string>();

        /// <summary>
        /// Returns false when the cube has no tag containing the key, and leaves the cache as it
        /// is. With no stored flag, it stores the cube's tag and returns true. If the stored flag
        /// equals the cube's tag it returns true. Otherwise it overwrites the stored flag and
        /// returns false. Example: key "Flag", cube tagged "Flag_Red", stored "Flag_Blue" gives
        /// false, and "Flag_Red" is stored.
        /// </summary>
        public bool CompareAndSetFlagTags(CubeTypeID cubeId, string currentFlagTag)
        {
            var tag = GetFlagTag(cubeId, currentFlagTag);
            var index = IndexOf(currentFlagTag);
            
            if (tag == null)
            {
                return false;
            }

            if (index == -1)
            {
                SetFlagTag(tag, currentFlagTag);
                return true;
            }

            //found flag and tag index compare
            if (flagTags[index].Equals(tag))
            {
                //equals ignore flag
                return true;
            }

            SetFlagTag(tag, currentFlagTag);
            return false;
        }

        /// <summary>
        /// Same checks as above but writes nothing: true when no flag is stored or the stored one
        /// matches, false when the cube has no matching tag or differs.
        /// </summary>
        public bool CompareFlagTags(CubeTypeID cubeId, string currentFlagTag){
            var tag = GetFlagTag(cubeId, currentFlagTag);
            var index = IndexOf(currentFlagTag);

	        if (tag == null){
		        return false;
	        }

	        if (index == -1){
		        return true;
	        }

	        //found flag and tag index compare
	        if (flagTags[index].Equals(tag))
	        {
		        //equals ignore flag
		        return true;
	        }

	        return false;
        }
        
        //add tag to our flag cache
        private void SetFlagTag(string fullTag, string currentFlagTag)
        {
            // Replaces the stored entry that contains the key, or appends one when none does.
            var index = IndexOf(currentFlagTag);

            if (index == -1)
            {
                flagTags.Add(fullTag);
                return;
            }
            flagTags[index] = fullTag;
        }
        
        //find index of tag in our flag cache
        private int IndexOf(string flagTag)
        {
            // A substring match in which the first hit wins, so the key "Flag" also finds
            // "MyFlag_Red".
            for (var i = 0; i < flagTags.Count; i++)
            {
                if (flagTags[i].Contains(flagTag))
                {
                    return i;
                }

            }

            return -1;
        }

        /// <summary>
        /// Returns the first tag in the order tags were added whose name contains the key, or null
        /// when there is none.
        /// </summary>
        public string GetFlagTag(CubeTypeID cubeId, string currentFlagTag)
        {
            FasterList<CubeTagData> tags;
            if (_perCubeTagData.TryGetValue(cubeId, out tags))
            {
                if (tags == null)
                {
                    return null;
                }
                foreach (var tag in tags)
                {
                    var name = tag.name;
                    if (name.Contains(currentFlagTag))
                    {
                        return name;
                    }
                }
            }

            return null;
        }
        
        public string GetFlagTagExact(CubeTypeID cubeId, string currentFlagTag)
        {
            FasterList<CubeTagData> tags;
            if (_perCubeTagData.TryGetValue(cubeId, out tags))
            {
                if (tags == null)
                {
                    return null;
                }
                foreach (var tag in tags)
                {
                    var name = tag.name;
                    if (name == currentFlagTag)
                    {
                        return name;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds each cube once, on its first matching tag; the order follows the dictionary's
        /// enumeration.
        /// </summary>
        public FasterList<CubeTypeID> GetCubeTypeIDsWithTag(string currentFlagTag)
        {
            var ids = new FasterList<CubeTypeID>();
            foreach (var entry in _perCubeTagData)
            {
                foreach (var tag in entry.Value)
                {
                    if (tag.name.Contains(currentFlagTag))
                    {
                        ids.Add(entry.Key);
                        break;
                    }
                }
            }
            return ids;
        }
        
        public FasterList<CubeTypeID> GetCubeTypeIDsWithTagExact(string currentFlagTag)
        {
	        var ids = new FasterList<CubeTypeID>();
	        foreach (var entry in _perCubeTagData)
	        {
		        foreach (var tag in entry.Value)
		        {
			        if (tag.name == currentFlagTag)
			        {
				        ids.Add(entry.Key);
				        break;
			        }
		        }
	        }
	        return ids;
        }

        /// <summary>
        /// Uses the priority of each cube's first matching tag and sorts in descending order.
        /// OrderByDescending is stable, so equal priorities keep their enumeration order.
        /// </summary>
        public List<CubeTypeID> GetCubeTypeIDsWithTagSorted(string currentFlagTag)
        {
	        var ids = new List<KeyValuePair<CubeTypeID, int>>();
	        foreach (var entry in _perCubeTagData)
	        {
		        foreach (var tag in entry.Value)
		        {
			        if (tag.name.Contains(currentFlagTag))
			        {
				        ids.Add(new KeyValuePair<CubeTypeID, int>(entry.Key, tag.priority));
				        break;
			        }
		        }
	        }
            
            ids = ids.OrderByDescending(x => x.Value).ToList();

            var sortedIDs = new List<CubeTypeID>();

            foreach (var pair in ids)
            {
                sortedIDs.Add(pair.Key);
            }

	        return sortedIDs;
        }

        /// <summary>
        /// Returns the full stored flag tag for the key, or null when none is stored.
        /// </summary>
        public string GetCurrentFlagTag(string currentFlagTag)
        {
            var index = IndexOf(currentFlagTag);

            if (index == -1)
            {
                return null;
            }

            return flagTags[index];
        }


        /// <summary>
        /// Removes only the first stored entry that contains the key.
        /// </summary>
        public void ClearCurrentFlagTag(string currentFlagTag){
            var index = IndexOf(currentFlagTag);
            
            if (index != -1){
                flagTags.RemoveAt(index);
            }
        }
    }
}
