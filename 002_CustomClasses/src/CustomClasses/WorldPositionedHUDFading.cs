/*
 * Adds edge fading to WorldPositionedHUD. Each frame it measures how far the point is from the
 * screen centre. It then eases the alpha of every Graphic beneath it toward a target that drops
 * from 1 to 0 between the fadeOutStart and fadeOutEnd percentages.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses
{
	internal class WorldPositionedHUDFading : WorldPositionedHUD
	{
		public float fadeOutStart = 80f;

		public float fadeOutEnd = 100f;

		public float fadeLerpSpeed = 1f;

		private float _diff;

		private float _alpha;

		private Graphic[] _graphics;

		protected override void Start()
		{
			base.Start();

			// Converts percent to fraction: the defaults 80 and 100 become 0.8 and 1.0, so _diff
			// is 0.2.
			this.fadeOutStart *= 0.01f;
			this.fadeOutEnd *= 0.01f;
			this._diff = this.fadeOutEnd - this.fadeOutStart;
			this._graphics = base.GetComponentsInChildren<Graphic>(true);
		}

		protected override void OnCalculateViewport(Vector3 viewport)
		{
			base.OnCalculateViewport(viewport);
			// Recentres each axis to -1..1, so the larger absolute x or y is 0 at the centre and 1
			// at a screen edge; e.g. a maximum of 0.9 gives a target alpha of 1 - (0.9 - 0.8) /
			// 0.2 = 0.5.
			viewport -= Vector3.one * 0.5f;
			viewport *= 2f;
			viewport.z = 0f;

			float maxValue = 0f;
			for (int i = 0; i < 2; i++)
			{
				float mathAbs = Mathf.Abs(viewport[i]);
				viewport[i] = mathAbs;
				if (mathAbs > maxValue)
				{
					maxValue = mathAbs;
				}
			}
			// A fadeLerpSpeed of 1 reaches the target at once, while smaller values approach it
			// over several frames.
			this._alpha = Mathf.Lerp(this._alpha, 1f - Mathf.Clamp01((maxValue - this.fadeOutStart) / this._diff), this.fadeLerpSpeed);
			this.SetSpriteAlpha(this._alpha);
		}

		private void SetSpriteAlpha(float alpha)
		{
			for (int i = 0; i < this._graphics.Length; i++)
			{
				Graphic graphic = this._graphics[i];
				Color color = graphic.color;
				color.a = alpha;
				graphic.color = color;
			}
		}
	}
}
