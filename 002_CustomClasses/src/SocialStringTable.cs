/*
 * Empty string table type built on StringTableBase with itself as the type argument.
 */
using UnityEngine;

internal class SocialStringTable : StringTableBase<SocialStringTable>
{

}
