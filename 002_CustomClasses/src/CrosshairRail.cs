/*
 * Draws the rail gun crosshair in two layouts, a little one and a big one shown while zoomed, and
 * swaps the base class's sprite lists between them. The constructor gathers each layout's sprites
 * once, inactive ones included, and starts in the little layout. Each charging update runs zoom,
 * transparency, charge cells and the rotating meter in that order. Each step reads _wasZoomed to
 * pick the layout just set.
 */
using System.Collections.Generic;
using UnityEngine;

internal class CrosshairRail : CrosshairBase
{
	RailGunCrosshairInfo _railInfo;
	UISprite[] _transparencySpritesBig;
	UISprite[] _transparencySpritesLittle;
	/// <summary>
	/// Starts false to match the little layout shown at construction.
	/// </summary>
	bool _wasZoomed;

	List<SpriteInfo> _moveableSpritesBig = new List<SpriteInfo>();
	List<SpriteInfo> _moveableSpritesLittle = new List<SpriteInfo>();
	List<SpriteInfo> _colourableSpritesBig = new List<SpriteInfo>();
	List<SpriteInfo> _colourableSpritesLittle = new List<SpriteInfo>();

	#region Colour codes
	private Color _chargeBarColorMin;
	private Color _chargeBarColorMid;
	private Color _chargeBarColorMax;
	private Color _chargeBarColorFull;
	/// <summary>
	/// Last charge drawn; -1 forces the next RotateChargingMeter call to redraw.
	/// </summary>
	private float _prevChargeAmount;
	#endregion Colour codes

	internal CrosshairRail(GameObject colourParent,  GameObject moveParent, CrosshairController crosshairController, CrosshairWidget crosshairWidget) : base(colourParent, moveParent, crosshairController, crosshairWidget)
	{
		_railInfo = crosshairWidget.RailGunCrosshair;
		AssignBigSmallMoveableColourableSprites();

		var spriteList = new List<UISprite>();
		for(int i = 0; i < _railInfo.bigInfo.transparencyParents.Length; i++)
		{
			// Passing true includes inactive children, so sprites under hidden parents are
			// collected too.
			spriteList.AddRange(_railInfo.bigInfo.transparencyParents[i].GetComponentsInChildren<UISprite>(true));
		}

		_transparencySpritesBig = spriteList.ToArray();

		spriteList = new List<UISprite>();
		for(int i = 0; i < _railInfo.littleInfo.transparencyParents.Length; i++)
		{
			spriteList.AddRange(_railInfo.littleInfo.transparencyParents[i].GetComponentsInChildren<UISprite>(true));
		}

		_transparencySpritesLittle = spriteList.ToArray();

		// Starts in the little layout; littleParent is left in its own starting state.
		_railInfo.bigParent.SetActive(false);
		_hitColourDuration = crosshairWidget.HitColourDuration + .25f;

		// Gradient colours are read from Config once here, at construction.
		_chargeBarColorMin = Config.Current.Crosshair.Rail.ChargeBarGradientMinCharge;
		_chargeBarColorMid = Config.Current.Crosshair.Rail.ChargeBarGradientMidCharge;
		_chargeBarColorMax = Config.Current.Crosshair.Rail.ChargeBarGradientMaxCharge;
		_chargeBarColorFull = Config.Current.Crosshair.Rail.ChargeBarColorFullyCharged;
	}


	internal void AssignBigSmallMoveableColourableSprites()
	{
		var spritesList = new List<UISprite>(_railInfo.bigInfo.moveableSpritesParent.GetComponentsInChildren<UISprite>(true));
		foreach(var sprite in spritesList)
		{
			// Each SpriteInfo stores the sprite's local position as it is at construction.
			_moveableSpritesBig.Add(new SpriteInfo(sprite.transform, sprite, sprite.transform.localPosition));
		}

		spritesList = new List<UISprite>(_railInfo.bigInfo.moveableSpritesParent.GetComponentsInChildren<UISprite>(true));
		foreach(var sprite in spritesList)
		{
			_colourableSpritesBig.Add(new SpriteInfo(sprite.transform, sprite, sprite.transform.localPosition));
		}

		spritesList = new List<UISprite>(_railInfo.littleInfo.moveableSpritesParent.GetComponentsInChildren<UISprite>(true));
		foreach(var sprite in spritesList)
		{
			_moveableSpritesLittle.Add(new SpriteInfo(sprite.transform, sprite, sprite.transform.localPosition));
		}

		spritesList = new List<UISprite>(_railInfo.littleInfo.moveableSpritesParent.GetComponentsInChildren<UISprite>(true));
		foreach(var sprite in spritesList)
		{
			_colourableSpritesLittle.Add(new SpriteInfo(sprite.transform, sprite, sprite.transform.localPosition));
		}

		// The little lists go to the base class first, matching the starting layout.
		_moveableSprites = _moveableSpritesLittle;
		_colourableSprites = _colourableSpritesLittle;
	}


	internal override void UpdateChargingAnimation()
	{
		int weaponCount = _crosshairController.GetWeaponCount();

		// Negative progress is floored at 0.
		float chargeAmount = Mathf.Max(_crosshairController.GetChargeAmount(), 0f);
		int chargedWeaponCount = _crosshairController.GetNumberWeaponsReady();
		bool isCharging = _crosshairController.IsCharging();

		// Zoom is settled first so the later steps draw into the layout now shown.
		UpdateIsZoomed(_crosshairController.IsZoomed());
		UpdateIdleTransparency(isCharging);
		UpdateChargedCells(weaponCount, chargedWeaponCount);
		RotateChargingMeter(chargeAmount);
	}


	private void UpdateIsZoomed(bool isZoomed)
	{
		if(_wasZoomed != isZoomed)
		{
			ToggleBigMode(isZoomed);
			_wasZoomed = isZoomed;
		}
	}


	private void ToggleBigMode(bool big)
	{
		_railInfo.bigParent.SetActive(big);
		_railInfo.littleParent.SetActive(!big);

		if(big)
		{
			_moveableSprites = _moveableSpritesBig;
			_colourableSprites = _colourableSpritesBig;
		}
		else
		{
			_moveableSprites = _moveableSpritesLittle;
			_colourableSprites = _colourableSpritesLittle;
		}

		// The newly shown meter has not been drawn yet, and charge is never negative, so -1 makes
		// the next call redraw it.
		_prevChargeAmount = -1f;
	}


	private void UpdateIdleTransparency(bool isCharging)
	{
		// Active alpha while charging or zoomed, idle alpha otherwise; only the shown layout's
		// sprites change.
		var targetAlpha = isCharging || _wasZoomed ? _railInfo.activeAlpha : _railInfo.idleAlpha;

		foreach(var transparencySprite in _wasZoomed ? _transparencySpritesBig : _transparencySpritesLittle)
		{
			transparencySprite.alpha = targetAlpha;
		}
	}


	private void UpdateChargedCells(int weaponCount, int chargedCount)
	{
		var info = _wasZoomed ? _railInfo.bigInfo : _railInfo.littleInfo;

		for(int i = 0; i < info.chargedCells.Length; i++)
		{
			// Cells past the weapon count are hidden; the first chargedCount get the ready colour,
			// and the rest take the charging RGB but keep their own alpha. Example: 5 cells, 3
			// weapons, 1 ready gives cell 0 ready, cells 1 and 2 charging, and cells 3 and 4
			// disabled.
			info.chargedCells[i].enabled = i < weaponCount;

			if(i < chargedCount)
			{
				info.chargedCells[i].color = CrosshairColours.RailChargeCellColour;
			}
			else
			{
				var savedColor = info.chargedCells[i].color;
				savedColor.r = _railInfo.chargingColour.r;
				savedColor.g = _railInfo.chargingColour.g;
				savedColor.b = _railInfo.chargingColour.b;
				info.chargedCells[i].color = savedColor;
			}
		}
	}


	internal override void UpdateSpriteColour()
	{
		base.UpdateSpriteColour();
		// After the base colouring, rail sets a 1/30 s label cooldown, where plasma sets 0.5 s.
		DamageLabelCooldown.Cooldown = 1f / 30f;
	}


	private void RotateChargingMeter(float chargeAmount)
	{
		// Skips all work while the charge is exactly unchanged.
		if(_prevChargeAmount != chargeAmount)
		{
			var info = _wasZoomed ? _railInfo.bigInfo : _railInfo.littleInfo;
			var originalRotation = info.chargeParent.transform.localRotation;
			// Rotation runs from 90 degrees at no charge down to 0 at full; a charge of 0.25 gives
			// 67.5.
			var calculatedRotation = 90f * Mathf.Clamp(1f - chargeAmount, 0f, 1f);
			originalRotation = Quaternion.Euler(originalRotation.eulerAngles.x, originalRotation.eulerAngles.y, calculatedRotation);
			info.chargeParent.transform.localRotation = originalRotation;
			_prevChargeAmount = chargeAmount;

			// Exactly 1 shows the full colour; below 0.5 the bar blends min to mid, and otherwise
			// mid to max. Example: 0.75 sits halfway between mid and max.
			if(chargeAmount == 1f)
			{
				info.ChargeBarSprite.color = _chargeBarColorFull;
			}
			else if(chargeAmount < 0.5f)
			{
				info.ChargeBarSprite.color = Color.Lerp(_chargeBarColorMin, _chargeBarColorMid, chargeAmount / 0.5f);
			}
			else
			{
				info.ChargeBarSprite.color = Color.Lerp(_chargeBarColorMid, _chargeBarColorMax, (chargeAmount - 0.5f) / 0.5f);
			}
		}
	}
}
