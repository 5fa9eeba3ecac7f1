using UnityEngine;

/// <summary>
/// Moves a clipped panel's content as its slider moves; panelSize is the scrollable extent per
/// axis.
/// </summary>
public sealed class UISliderPanelMover : MonoBehaviour
{
    public UISlider slider;
    public Transform content;
    public Vector2 panelSize;
    public bool horizontal;

    Vector3 _startPosition;

    void Start()
    {
        _startPosition = content.localPosition;
    }

    void Update()
    {
        Vector3 position = _startPosition;
        if (horizontal)
            position.x -= slider.value * panelSize.x;
        else
            position.y += slider.value * panelSize.y;
        content.localPosition = position;
    }
}
