using UnityEngine;

/// <summary>
/// Online documentation: http://www.tasharen.com/?page_id=134#InteractionWidgetContainer
/// </summary>
[AddComponentMenu("NGUI/Interaction/Widget Container")]
public class UIWidgetContainer : MonoBehaviour, IDontInject
{
}
