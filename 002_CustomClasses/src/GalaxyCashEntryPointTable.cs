/*
 * Maps quantity keys to per-currency price strings. The copy constructor copies only the outer
 * dictionary, so the inner dictionaries are shared with the source.
 */
using System.Collections.Generic;

 public sealed class GalaxyCashEntryPointTable
 {
     public Dictionary<string, Dictionary<string, string>> table;

     public GalaxyCashEntryPointTable()
     {
         table = new Dictionary<string, Dictionary<string, string>>();
     }

     public GalaxyCashEntryPointTable(GalaxyCashEntryPointTable copy)
     {
         table = new Dictionary<string, Dictionary<string, string>>(copy.table);
     }
}
