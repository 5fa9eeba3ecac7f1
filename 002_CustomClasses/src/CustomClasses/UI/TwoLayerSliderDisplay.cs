/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
namespace CustomClasses.UI
{
    using UnityEngine;

    internal class TwoLayerSliderDisplay
    {
        public TwoLayerSliderDisplay()
        {
        }
    }
}
