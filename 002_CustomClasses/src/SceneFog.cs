/*
 * Component holding one inspector-set global fog colour, with no behaviour.
 */
using UnityEngine;

public sealed class SceneFog : MonoBehaviour
{
    public Color globalFogColor;
}
