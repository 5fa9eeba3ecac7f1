// Stands in for the Unity engine API: canvases, rect transforms, immediate-mode GUI and the UI widgets (data only, nothing is drawn).

namespace UnityEngine
{
	public enum RenderMode { WorldSpace = 2 }
	public enum TextAnchor { UpperRight = 2 }

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : EventSystems.UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = string.Empty;
		public Font font { get; set; }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color32(255, 255, 255, 255),
			highlightedColor = new Color32(245, 245, 245, 255),
			pressedColor = new Color32(200, 200, 200, 255),
			disabledColor = new Color32(200, 200, 200, 128),
			colorMultiplier = 1f,
			fadeDuration = 0.1f
		};
	}

	public class Selectable : EventSystems.UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
	}

	public class Button : Selectable
	{
		[SerializeField]
		Events.UnityEvent m_OnClick = new Events.UnityEvent();

		// The player's click reaches it as NGUI's does; an inactive or not interactable button ignores it.
		void OnClick()
		{
			if (isActiveAndEnabled && interactable)
				m_OnClick.Invoke();
		}
	}
}
