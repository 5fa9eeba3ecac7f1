using UnityEngine;

/// <summary>
/// Colours a chat tab's widget; SetNormalColor sets the colour it shows when not flashing, and
/// while flashing it pulses between that colour and flashColor.
/// </summary>
public sealed class ChatFlasher : MonoBehaviour
{
    public UIWidget widget;
    public UILabel label;
    public Color flashColor = Color.white;
    public float flashSpeed = 2f;

    private Color _normalColor;
    private bool _flashing;

    void Awake()
    {
        _normalColor = widget.color;
    }

    public void SetNormalColor(Color colour)
    {
        _normalColor = colour;
        widget.color = colour;
    }

    public void SetLabel(string text)
    {
        if (label != null)
            label.text = text;
    }

    public void ShouldFlash(bool flash)
    {
        _flashing = flash;
        if (!flash)
            widget.color = _normalColor;
    }

    void Update()
    {
        if (_flashing)
            widget.color = Color.Lerp(_normalColor, flashColor, Mathf.PingPong(Time.time * flashSpeed, 1f));
    }
}
