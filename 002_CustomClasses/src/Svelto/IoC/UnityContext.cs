/*
 * Empty MonoBehaviour in the IoC namespace with no members.
 */
using UnityEngine;

namespace Svelto.IoC
{
    class UnityContext : MonoBehaviour
    {
    }
}
