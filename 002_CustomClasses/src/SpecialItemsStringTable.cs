/*
 * Lazily created singleton that maps string keys to string values. Init must supply the dictionary
 * before GetString is called.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;


class SpecialItemsStringTable
{
    static SpecialItemsStringTable _instance;
    Dictionary<string, string> _stringTable;

    public static SpecialItemsStringTable Instance
    {
        get
        {
            if(_instance == null)
            {
                InitInstance();
            }
            return _instance;
        }
    }

    static void InitInstance()
    {
        _instance = new SpecialItemsStringTable();
    }

    public void Init(Dictionary<string,string> bodies){
        _stringTable = bodies;
    }


    public string GetString(string key)
    {
        string body = string.Empty;
        // For a missing key, TryGetValue overwrites body with null, so the caller gets null, not
        // an empty string.
        _stringTable.TryGetValue(key, out body);
        return body;
    }
}
