/*
 * Shows the local player's health as a radial bar plus a floating number for recent change.
 * UpdateBar adds each delta to a per-frame label total, updates health, and fades the panel in.
 * Damage grows the white sprite's fill while taking the same amount from red, and a heal grows
 * white first, then moves it into red as white shrinks. Changes that arrive during an animation
 * are summed and played afterwards. The panel fades out 1.5 s after the animations stop.
 */
using Holoville.HOTween;

using UnityEngine;
using Svelto.IoC;

namespace Simulation
{

	public class PlayerDamageAnimationView : MonoBehaviour
	{
		public UILabel healthPercentLabel = null;

		public UILabel damageLabel = null;

		public UIPanel panel = null;

		public Transform whiteTransform = null;

		public UISprite red = null;

		public UISprite white = null;

		[Inject(true)]
		internal PlayerDamageAnimationPresenter presenter { private get; set;}

		private int _currentHealth;

		private int _totalHealth;

		/// <summary>
		/// Health fraction gathered while a bar animation runs, played as one step when it ends.
		/// </summary>
		private float _deltaHealthPercentQueued = 0f;

		private float _startingRedFill;

		private float _startingWhiteFill = 0f;

		private float _startingZAngle = 0f;

		private bool _isTweening = false;

		private bool _isEnabled = false;

		/// <summary>
		/// Sums deltas within one frame for the label; LateUpdate resets it. For example, hits of
		/// -30 and -20 in the same frame show "-50".
		/// </summary>
		private int _totalDelta = 0;

		private Sequence _fadingOutTween;

		private Sequence _damageLabelTween;

		private Sequence _damageIndicatorTween;

		void Start()
		{
			presenter.Register(this);
		}

		void LateUpdate()
		{
			_totalDelta = 0;
		}

		public void InitHealth(int currentHealth, int totalHealth)
		{
			_totalHealth = totalHealth;

			_currentHealth = currentHealth;

			red.fillAmount = 1f;

			// For example, with total 1000 and current 750 the missing part is 0.25, giving a red
			// fill of 0.75 and a 90° turn of the white sprite.
			float healthChangedPercentage = (float)(_totalHealth - _currentHealth) / _totalHealth;
			whiteTransform.rotation = Quaternion.Euler(new Vector3(0, 0, whiteTransform.rotation.z + healthChangedPercentage * 360));

			red.fillAmount -= healthChangedPercentage;

			// Integer division truncates: 755 × 100 / 1000 shows "75%".
			healthPercentLabel.text = (_currentHealth * 100 / _totalHealth) + "%";
		}

		/// <summary>
		/// The label changes at once; the bar animation may be deferred while another one runs.
		/// </summary>
		public void UpdateHealth(int deltaHealth)
		{
			_currentHealth += deltaHealth;
			healthPercentLabel.text = (_currentHealth * 100 / _totalHealth) + "%";

			// The change as a fraction of total health; -50 of 1000 gives -0.05.
			float fillDelta = (float)deltaHealth / _totalHealth;

			if (_isTweening)
			{
				_deltaHealthPercentQueued += fillDelta;
				return;
			}

			PlayNext(fillDelta);
		}

		/// <summary>
		/// Runs when a bar animation ends: play the queued change if there is one, else start the
		/// fade-out.
		/// </summary>
		private void CheckNextTween()
		{
			if (_deltaHealthPercentQueued != 0f)
			{
				PlayNext(_deltaHealthPercentQueued);
				return;
			}

			FadeOut();
		}

		/// <summary>
		/// Second half of a damage animation: white shrinks back to zero in 0.1 s without moving
		/// red or the rotation.
		/// </summary>
		void OnComplete()
		{
			if (_damageIndicatorTween != null)
			{
				_damageIndicatorTween.Kill();
			}

			_damageIndicatorTween = new Sequence(new SequenceParms().OnComplete(delegate
			{
				_isTweening = false;
				CheckNextTween();
			}));

			_damageIndicatorTween.Append(
				HOTween.To(white, 0.1f, new TweenParms().Prop("fillAmount", 0).Ease(EaseType.EaseInSine)));

			_damageIndicatorTween.Play();
		}

		/// <summary>
		/// Second half of a heal: as white shrinks, OnUpdateHeal returns the shrunk amount to red
		/// and turns back.
		/// </summary>
		void OnCompleteHeal()
		{
			if (_damageIndicatorTween != null)
			{
				_damageIndicatorTween.Kill();
			}

			_startingWhiteFill = white.fillAmount;

			_damageIndicatorTween = new Sequence(new SequenceParms().OnUpdate(delegate
			{
				OnUpdateHeal();
			}).OnComplete(delegate
			{
				_isTweening = false;
				CheckNextTween();
			}));

			_damageIndicatorTween.Append(
				HOTween.To(white, 0.1f, new TweenParms().Prop("fillAmount", 0).Ease(EaseType.EaseInSine)));

			_damageIndicatorTween.Play();
		}

		/// <summary>
		/// White grows from zero to the damage fraction, red loses the same amount, and white turns
		/// to sit at red's new edge. For example, red 0.75 and white 0.05 give red 0.70 and a turn
		/// of 18°.
		/// </summary>
		void OnUpdateDamage()
		{

			float changedPart = white.fillAmount;
			whiteTransform.rotation = Quaternion.Euler(new Vector3(0, 0, _startingZAngle + (changedPart * 360)));

			red.fillAmount = _startingRedFill - changedPart;
		}

		void OnUpdateHeal()
		{

			float changedPart = _startingWhiteFill - white.fillAmount;
			whiteTransform.rotation = Quaternion.Euler(new Vector3(0, 0, _startingZAngle - (changedPart * 360)));

			red.fillAmount = _startingRedFill + changedPart;
		}

		/// <summary>
		/// Records the start angle and red fill that both update callbacks measure from. Negative
		/// deltas play as damage with a positive magnitude. Nothing happens if whiteTransform is
		/// missing.
		/// </summary>
		void PlayNext(float deltaHealth)
		{
			if (whiteTransform != null)
			{
				_startingZAngle = whiteTransform.eulerAngles.z;

				_startingRedFill = red.fillAmount;

				_isTweening = true;
				_deltaHealthPercentQueued = 0;

				if (deltaHealth < 0)
				{
					PlayTweenOnDamage(-deltaHealth);
				}
				else
				{
					PlayTweenOnHeal(deltaHealth);
				}
			}
		}

		void PlayTweenOnDamage(float fillAmount)
		{
			if (_damageIndicatorTween != null)
			{
				_damageIndicatorTween.Kill();
			}

			_damageIndicatorTween = new Sequence(new SequenceParms().OnUpdate(delegate
			{
				OnUpdateDamage();
			}).OnComplete(delegate
			{
				OnComplete();
			}));

			_damageIndicatorTween.Append(
				HOTween.To(white, 0.2f, new TweenParms().Prop("fillAmount", fillAmount).Ease(EaseType.EaseOutSine)));

			_damageIndicatorTween.Play();
		}

		/// <summary>
		/// White grows first while red stays put; OnCompleteHeal then moves the amount into red.
		/// </summary>
		void PlayTweenOnHeal(float fillAmount)
		{
			if (_damageIndicatorTween != null)
			{
				_damageIndicatorTween.Kill();
			}

			_damageIndicatorTween = new Sequence(new SequenceParms().OnComplete(delegate
			{
				OnCompleteHeal();
			}));

			_damageIndicatorTween.Append(
				HOTween.To(white, 0.2f, new TweenParms().Prop("fillAmount", fillAmount).Ease(EaseType.EaseOutSine)));

			_damageIndicatorTween.Play();
		}

		/// <summary>
		/// Fades to full alpha in 0.2 s, then asks for a fade-out, which only starts if no bar
		/// animation is running.
		/// </summary>
		void FadeIn()
		{

			if (_fadingOutTween != null)
			{
				_fadingOutTween.Kill();
			}

			_fadingOutTween = new Sequence(new SequenceParms().OnComplete(delegate
			{
				FadeOut();
			}));

			_fadingOutTween.Append(
				HOTween.To(panel, 0.2f, new TweenParms().Prop("alpha", 1).Ease(EaseType.EaseOutSine)));

			_fadingOutTween.Play();
		}

		/// <summary>
		/// Waits 1.5 s, then fades alpha to 0 over 0.5 s. Clearing _isEnabled lets the next Show
		/// fade in again.
		/// </summary>
		void FadeOut()
		{
			if (!_isTweening)
			{
				if (_fadingOutTween != null)
				{
					_fadingOutTween.Kill();
				}

				_isEnabled = false;
				_fadingOutTween = new Sequence();

				_fadingOutTween.AppendInterval(1.5f);

				_fadingOutTween.Append(
					HOTween.To(panel, 0.5f, new TweenParms().Prop("alpha", 0).Ease(EaseType.EaseInSine)));

				_fadingOutTween.Play();
			}
		}

		void Show()
		{
			if (!_isEnabled)
			{
				_isEnabled = true;
				if (_fadingOutTween != null)
				{
					_fadingOutTween.Kill();
				}

				FadeIn();
			}
		}

		/// <summary>
		/// Label text gets a "+" only for positive totals. The label animation fades in over 0.2 s,
		/// holds for 1 s and fades out over 0.3 s. Further changes while it exists restart it, and
		/// it clears itself when done.
		/// </summary>
		public void UpdateBar(int delta)
		{
			_totalDelta += delta;

			if (_totalDelta > 0)
			{
				damageLabel.text = "+" + _totalDelta;
			}
			else
			{
				damageLabel.text = _totalDelta.ToString();
			}

			if (_damageLabelTween == null)
			{
				_damageLabelTween = new Sequence(new SequenceParms()
					.OnComplete(delegate
					{
						_damageLabelTween = null;
					})
				);

				Color c = damageLabel.color;
				c.a = 1;
				_damageLabelTween.Append(
					HOTween.To(damageLabel, 0.2f, new TweenParms()
						.Prop("color", c)
						.Ease(EaseType.EaseInSine)));

				c.a = 0;
				_damageLabelTween.AppendInterval(1f);
				_damageLabelTween.Append(
					HOTween.To(damageLabel, 0.3f, new TweenParms()
						.Prop("color", c)
						.Ease(EaseType.EaseOutSine)));

				_damageLabelTween.Play();
			}
			else
			{
				_damageLabelTween.Restart();
			}


			UpdateHealth (delta);

			Show();
		}

		/// <summary>
		/// Unsubscribes the presenter and stops every running tween of this view.
		/// </summary>
		void OnDestroy()
		{
			if (presenter != null)
			{
				presenter.OnDestroy();
			}

			if (_damageLabelTween != null)
			{
				_damageLabelTween.Kill();
			}

			if (_damageIndicatorTween != null)
			{
				_damageIndicatorTween.Kill();
			}

			if (_fadingOutTween != null)
			{
				_fadingOutTween.Kill();
			}
		}
	}
}
