/*
 * Exposes whether any camera currently renders this object, kept up to date by Unity's visibility
 * callbacks.
 */
using UnityEngine;

internal sealed class ActivateWheelGraphicsOnVisible : MonoBehaviour
{
	public bool isVisible        { get; private set; }

    void OnBecameVisible()
    {
		isVisible = true;
    }

    void OnBecameInvisible()
    {
        isVisible = false;
    }
}
