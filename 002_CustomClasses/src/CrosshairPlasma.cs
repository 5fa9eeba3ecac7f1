/*
 * Draws the plasma cannon crosshair. It keeps the hit colour a little longer and drives a charge
 * bar from the controller's reload progress. The bar's height follows the charge, and its colour
 * moves through charging, a short finished flash and idle.
 */
using UnityEngine;

internal class CrosshairPlasma : CrosshairBase
{
	PlasmaCrosshairInfo _plasmaInfo;

	internal CrosshairPlasma(GameObject colourParent, GameObject moveParent, CrosshairController crosshairController, CrosshairWidget crosshairWidget) : base(colourParent, moveParent, crosshairController, crosshairWidget)
	{
		_plasmaInfo = crosshairWidget.PlasmaCrosshair;
		// Hit colouring lasts 0.1 s longer than the widget's setting.
		_hitColourDuration = crosshairWidget.HitColourDuration + .1f;
	}

	/// <summary>
	/// Left empty, so the plasma crosshair skips the base aiming update.
	/// </summary>
	internal override void UpdateIsAimingAtEnemy()
	{
	}

	internal override void UpdateSpriteColour()
	{
		base.UpdateSpriteColour();
		DamageLabelCooldown.Cooldown = .5f;
	}

	internal override void UpdateChargingAnimation()
	{
		// Charging animation if applicable
		if(_plasmaInfo.ChargeScale != null)
		{
			float val = _crosshairController.GetChargeAmount();
			// The lower bound keeps the bar's Y scale above zero.
			val = Mathf.Clamp(val, 0.0001f, 1f);

			_plasmaInfo.isCharging = val < 1f;

			if(_plasmaInfo.isCharging)
			{
				_plasmaInfo.hasPlayedChargedAnim = false;
				_plasmaInfo.chargedColourTime = 0f;
			}
			else if(!_plasmaInfo.hasPlayedChargedAnim)
			{
				_plasmaInfo.hasPlayedChargedAnim = true;
				// The finished colour shows for 0.25 s, once per charge, at full height. Example:
				// progress 0.6 gives a bar 0.6 high in the charging colour; reaching 1 flashes for
				// 0.25 s, then idles.
				_plasmaInfo.chargedColourTime = 0.25f;
			}

			Color targetColour = CrosshairColours.PlasmaIdleColour;

			if(_plasmaInfo.chargedColourTime > 0f)
			{
				_plasmaInfo.chargedColourTime -= Time.deltaTime;
				targetColour = CrosshairColours.PlasmaChargeFinishedColour;
				val = 1f;
			}
			else if(_plasmaInfo.isCharging)
			{
				targetColour = CrosshairColours.PlasmaChargingColour;
			}

			for(int i = 0; i < _plasmaInfo.chargeSprites.Length; i++)
				_plasmaInfo.chargeSprites[i].color = targetColour;

			Vector3 localScale = _plasmaInfo.ChargeScale.localScale;
			localScale.y = val;
			_plasmaInfo.ChargeScale.localScale = localScale;
		}
	}
}
