using UnityEngine;

/// <summary>
/// Loading screen whose label shows the current step.
/// </summary>
public sealed class GenericLoadingScreen : MonoBehaviour
{
    public UILabel label;

    public string text
    {
        get { return label.text; }
        set { label.text = value; }
    }
}
