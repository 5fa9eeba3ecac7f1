using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// While zoomed, robots stay drawn out to the camera's far clip distance instead of their
    /// layer's shorter cull distance; Reset puts the saved distances back.
    /// </summary>
    internal sealed class RobotCullDistanceModifier
    {
        float[] _savedDistances;

        public void SetRobotCullDistanceToFarClipDistance()
        {
            Camera camera = Camera.main;
            if (camera == null)
                return;

            if (_savedDistances == null)
                _savedDistances = camera.layerCullDistances;

            float[] distances = (float[])_savedDistances.Clone();
            // A cull distance of 0 makes the layer use the far clip plane.
            distances[GameLayers.MCUBES] = 0f;
            camera.layerCullDistances = distances;
        }

        public void ResetRobotCullDistance()
        {
            Camera camera = Camera.main;
            if (camera == null || _savedDistances == null)
                return;

            camera.layerCullDistances = _savedDistances;
            _savedDistances = null;
        }
    }
}
