/*
 * Flashes a hit crosshair when the crosshair controller reports a cube hit, ignoring heals. The
 * colour depends on whether shields were hit. A tween sequence fades the damage panel in and out,
 * then hides the object again.
 */
using Holoville.HOTween;
using UnityEngine;
using Svelto.IoC;

public class HUDCrosshairCubeHit : MonoBehaviour
{
	[Inject(true)]
	internal CrosshairController controller { private get; set; }

	public UIPanel _damagePanel;

	public GameObject defaultHitCrosshairSpritesParent = null;
	public GameObject shieldsHitCrosshairSpritesParent = null;

	private Sequence _activeTween = null;
	private UIWidget[] _widgets;

	private void Start()
	{
		controller.OnCubeHit += HandleOnCubeHit;

		defaultHitCrosshairSpritesParent.SetActive(true);
		// Children are gathered while their parent is active, then the parent and this object are
		// hidden until a hit.
		_widgets = defaultHitCrosshairSpritesParent.GetComponentsInChildren<UIWidget>();
		defaultHitCrosshairSpritesParent.SetActive(false);

		gameObject.SetActive(false);
	}

	private void SetColour(Color col)
	{
		foreach (var w in _widgets) w.color = col;
	}

	private void HandleOnCubeHit(bool hitShields, bool healed)
	{
		if (healed) return;

		// Set the hit type we want to show
		if (hitShields)
		{
			SetColour(CrosshairColours.HitShieldsColour);
		}
		else
		{
			SetColour(CrosshairColours.HitColour);
		}

		// The first hit plays a fade to 1 over 0.04 s, then to 0 over 0.4 s. A hit during that
		// 0.44 s drops alpha to 0.1 and restarts the sequence.
		if(_activeTween == null)
		{
			gameObject.SetActive(true);
			defaultHitCrosshairSpritesParent.SetActive(true);
			_activeTween = new Sequence(new SequenceParms().OnComplete(delegate
			{
				gameObject.SetActive(false);
				_activeTween = null;
			})); 
			
			_activeTween.Append(HOTween.To(_damagePanel, 0.04f, new TweenParms().Prop("alpha", 1F).Ease(EaseType.EaseInSine)));
			_activeTween.Append(HOTween.To(_damagePanel, 0.4f, new TweenParms().Prop("alpha", 0F).Ease(EaseType.EaseOutSine))); 
			_activeTween.Play();
		}
		else
		{
			_damagePanel.alpha = 0.1f;
			_activeTween.Restart();
		}
	}

	private void OnDestroy()
	{
		controller.OnCubeHit -= HandleOnCubeHit;

		if (_activeTween != null) _activeTween.Kill();
	}
}
