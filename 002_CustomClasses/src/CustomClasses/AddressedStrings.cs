using System;
using System.Collections.Generic;

namespace CustomClasses
{
    /// <summary>
    /// Centralized class for whenever we want to reference custom strings by id to avoid hardcoded strings
    /// </summary>
    public static class AddressedStrings
    {
        private static DateTime _refreshRequiredDate = DateTime.MinValue;
        private static Dictionary<int, string> _dict = new Dictionary<int, string>();

        internal static void Submit(Dictionary<int, string> dict)
        {
            // Each submit pushes the refresh deadline two hours ahead. Entries are merged: same
            // IDs are overwritten and other IDs are kept.
            _refreshRequiredDate = DateTime.UtcNow + TimeSpan.FromHours(2); //Cache the data for 2 hours
            foreach (var id in dict.Keys)
            {
                _dict[id] = dict[id];
            }
        }

        internal static string Get(int id)
        {
            if (_dict.TryGetValue(id, out var val))
            {
                return val;
            }

            Utility.Console.LogWarning($"No addressed string at id {id}");
            // An unknown ID returns a placeholder containing the ID, e.g. "missing.str.42".
            return "missing.str." + id;
        }

        internal static bool NeedsRefresh()
        {
            // The deadline starts at MinValue, so a refresh is needed before the first submit.
            return DateTime.UtcNow > _refreshRequiredDate;
        }
    }
}
