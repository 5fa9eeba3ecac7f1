/*
 * Plays the container's InventoryOutro clip on its legacy Animation component when clicked.
 */
using UnityEngine;

public sealed class CubeTypeSelectorButton : MonoBehaviour
{
    public GameObject AnimationContainer;

    private string OutroAnimation = "InventoryOutro";

    private void OnClick()
    {
        AnimationContainer.animation.Play(OutroAnimation);
    }
}
