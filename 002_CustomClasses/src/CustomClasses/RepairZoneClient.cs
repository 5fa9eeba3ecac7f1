/*
 * Declares RepairZoneClient, a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace CustomClasses
{
    internal class RepairZoneClient : MonoBehaviour
    {
    }
}
