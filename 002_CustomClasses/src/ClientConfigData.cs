/*
 * Holds client settings parsed once from a JSON string into a shared dictionary and lets callers
 * read typed values from it. Load must finish before TryGetValue, which otherwise logs an error
 * and returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RoboCraft.MiniJSON;
using UnityEngine;

static class ClientConfigData
{
    static Dictionary<String, object> _cachedResults;

    public static Boolean TryGetValue<T>(String key, out T value)
    {
        try
        {
            // A null cache, a missing key or a value of another type each go to the catch, which
            // logs the error and returns false with value set to default(T).
            if (_cachedResults == null) throw new Exception("ClientConfigData not preloaded");

            object foundType;
            if (!_cachedResults.TryGetValue(key, out foundType)) throw new Exception("Requested value `" + key + "` not found");

            // The type must match as stored, so a value stored as String fails a request for
            // Boolean.
            if (!(foundType is T)) throw new Exception("Retreived type of " + foundType.GetType().Name + " does not match requested type of " + typeof(T).Name);

            value = (T)foundType;

            return true;
        }
        catch(Exception e)
        {
            Debug.LogException(e);

            value = default(T);

            return false;
        }
    }

    public static IEnumerator Load(Action<Boolean> OnComplete)
    {
        Exception error = null;

        // Only the first call parses; later calls report the cached result.
        if (_cachedResults == null)
        {
            yield return WaitCache.GetWait(.05f);

            try
            {
                String testJson = "{ \"UseS3System\": \"false\", \"authMigrationUrl\": \"https://auth-service.example/auth\" }";

                // If the parse yields something other than an object, the as-cast leaves the cache
                // null, so the next Load parses again.
                _cachedResults = Json.Deserialize(testJson) as Dictionary<String, object>;

                OnComplete(true);
            }
            catch (Exception e)
            {
                error = e;
            }
        }
        else
        {
            OnComplete(true);
        }

        if (error != null)
        {
            OnComplete(false);

            Debug.LogException(error);
        }
    }
}
