/*
 * Team relations, valued 0 to 3 in declaration order.
 */
using UnityEngine;

namespace Simulation
{
    enum TeamType
    {
        Friend,
        Enemy,
        Neutral,
        None
    }
}
