using UnityEngine;

/// <summary>
/// The tech tree hint popup; its presenter shows and hides it.
/// </summary>
public sealed class UITechTreeHintPopup : MonoBehaviour
{
}
