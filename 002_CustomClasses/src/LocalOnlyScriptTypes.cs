/*
 * Asset that holds a list of names of local-only cube scripts.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class LocalOnlyScriptTypes : ScriptableObject
{
	public List<string> localOnlyCubeScripts = new List<string>();
}
