using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weapon crosshair: colours its sprites by what the player aims at and hits, and spreads its
/// moveable sprites out as accuracy drops. Subclasses add charging displays.
/// </summary>
internal class CrosshairBase
{
    protected CrosshairController _crosshairController;
    protected List<SpriteInfo> _moveableSprites;
    protected List<SpriteInfo> _colourableSprites;
    protected float _hitColourDuration;

    internal float accuracy = 1f;
    internal bool hitCube;
    internal bool hitShields;
    internal bool isHealing;

    protected bool _isAimingAtEnemy;

    float _hitColourTimeLeft;
    Color _hitColour;

    internal CrosshairBase(GameObject colourParent, GameObject moveParent, CrosshairController crosshairController, CrosshairWidget crosshairWidget)
    {
        _crosshairController = crosshairController;
        _hitColourDuration = crosshairWidget.HitColourDuration;
        _colourableSprites = CollectSprites(colourParent);
        _moveableSprites = CollectSprites(moveParent);
    }

    static List<SpriteInfo> CollectSprites(GameObject parent)
    {
        var sprites = new List<SpriteInfo>();
        foreach (UISprite sprite in parent.GetComponentsInChildren<UISprite>(true))
            sprites.Add(new SpriteInfo(sprite.transform, sprite, sprite.transform.localPosition));
        return sprites;
    }

    internal void UpdateCrosshair()
    {
        UpdateIsAimingAtEnemy();
        UpdateSpriteColour();
        UpdateSpritePositions();
        UpdateChargingAnimation();
    }

    internal virtual void UpdateIsAimingAtEnemy()
    {
        TargetType targetType;
        bool isFriend;
        _isAimingAtEnemy = _crosshairController.IsValidTargetAndInRange(out targetType, out isFriend) && !isFriend;
    }

    /// <summary>
    /// A hit shows the hit colour for _hitColourDuration; otherwise disabled weapons, then an enemy
    /// in range, decide the colour. Each sprite keeps its own alpha.
    /// </summary>
    internal virtual void UpdateSpriteColour()
    {
        if (hitCube)
        {
            _hitColourTimeLeft = _hitColourDuration;
            _hitColour = isHealing ? CrosshairColours.HealColour : (hitShields ? CrosshairColours.HitShieldsColour : CrosshairColours.HitColour);
            hitCube = false;
        }

        Color colour;
        if (_hitColourTimeLeft > 0f)
        {
            _hitColourTimeLeft -= Time.deltaTime;
            colour = _hitColour;
        }
        else if (!_crosshairController.HasWeaponsAndWeaponsAreActive())
            colour = CrosshairColours.WeaponryDisabledColor;
        else if (_isAimingAtEnemy)
            colour = CrosshairColours.EnemyIndicatorColour;
        else
            colour = CrosshairColours.RegularColour;

        for (int i = 0; i < _colourableSprites.Count; i++)
        {
            UISprite sprite = _colourableSprites[i].Sprite;
            Color spriteColour = colour;
            spriteColour.a = sprite.color.a;
            sprite.color = spriteColour;
        }
    }

    internal virtual void UpdateChargingAnimation()
    {
    }

    /// <summary>
    /// Full accuracy keeps each sprite at its starting offset; zero accuracy doubles it.
    /// </summary>
    void UpdateSpritePositions()
    {
        for (int i = 0; i < _moveableSprites.Count; i++)
            _moveableSprites[i].T.localPosition = _moveableSprites[i].StartingPos * (2f - accuracy);
    }
}
