/*
 * Dictionary helpers for the Photon load-balancing client: merging, filtering by string key or
 * null value, and a membership test on int arrays. The merge methods and StripKeysWithNullValues
 * change the dictionary they are given. StripToStringKeys returns a new table.
 */
namespace ExitGames.Client.Photon.LoadBalancing
{
    public class ActorProperties
    {
        public const byte PlayerName = byte.MaxValue;
        public const byte IsInactive = 254;
    }

    public static class Extensions
    {
        /// <summary>
        /// Copies every entry of addHash into target, overwriting values under shared keys. It
        /// returns at once when addHash is null or target.Equals it.
        /// </summary>
        public static void Merge(this System.Collections.IDictionary target, System.Collections.IDictionary addHash)
        {
            if (addHash == null || target.Equals(addHash))
            {
                return;
            }
            foreach (object key in addHash.Keys)
            {
                target[key] = addHash[key];
            }
        }

        /// <summary>
        /// Same as Merge, but any entry whose key is not a string, such as a byte key, is skipped.
        /// </summary>
        public static void MergeStringKeys(this System.Collections.IDictionary target, System.Collections.IDictionary addHash)
        {
            if (addHash == null || target.Equals(addHash))
            {
                return;
            }
            foreach (object key in addHash.Keys)
            {
                if (key is string)
                {
                    target[key] = addHash[key];
                }
            }
        }

        /// <summary>
        /// Leaves original untouched and returns a new Hashtable of its string-keyed entries. An
        /// empty input gives an empty table.
        /// </summary>
        public static Hashtable StripToStringKeys(this System.Collections.IDictionary original)
        {
            Hashtable newHash = new Hashtable();
            foreach (object key in original.Keys)
            {
                if (key is string)
                {
                    newHash[key] = original[key];
                }
            }

            return newHash;
        }

        public static void StripKeysWithNullValues(this System.Collections.IDictionary original)
        {
            // The keys are copied first because removing entries while enumerating the Keys
            // collection would invalidate that enumeration.
            object[] keys = new object[original.Count];
            original.Keys.CopyTo(keys, 0);
            foreach (object key in keys)
            {
                if (original[key] == null)
                {
                    original.Remove(key);
                }
            }
        }

        /// <summary>
        /// Linear search. A null array gives false instead of throwing.
        /// </summary>
        public static bool Contains(this int[] target, int nr)
        {
            if (target == null)
            {
                return false;
            }

            for (int index = 0; index < target.Length; index++)
            {
                if (target[index] == nr)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
