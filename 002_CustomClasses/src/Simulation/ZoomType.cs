/*
 * Zoom states. Normal is an alias for NoZoom, so both are zero.
 */
using UnityEngine;

namespace Simulation
{
    enum ZoomType
    {
        NoZoom,
        Zoomed,
        Normal = NoZoom
    }
}
