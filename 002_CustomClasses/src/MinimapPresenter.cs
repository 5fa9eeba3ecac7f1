using System.Collections.Generic;
using CustomClasses.UI;
using UnityEngine;

/// <summary>
/// Minimap state for the battle: the level's world bounds and texture, markers for the bases and
/// fusion towers, which players are jammed and how many radar receivers each player has active.
/// The minimap view registers itself and draws from this.
/// </summary>
internal sealed class MinimapPresenter
{
    static readonly Color FRIENDLY_COLOUR = Color.blue;
    static readonly Color ENEMY_COLOUR = Color.red;
    static readonly Color NEUTRAL_COLOUR = Color.white;

    internal MinimapView View { get; private set; }

    Vector3 _bottomRight;
    Vector3 _topLeft;
    Texture _texture;
    bool _enabled = true;

    readonly List<KeyValuePair<Vector3, bool>> _bases = new List<KeyValuePair<Vector3, bool>>();
    readonly Dictionary<int, Vector3> _towers = new Dictionary<int, Vector3>();
    readonly Dictionary<int, Color> _towerColours = new Dictionary<int, Color>();
    readonly Dictionary<int, UISprite> _towerSprites = new Dictionary<int, UISprite>();
    readonly List<UISprite> _friendlyBaseSprites = new List<UISprite>();
    readonly HashSet<int> _jammedPlayers = new HashSet<int>();
    readonly Dictionary<int, int> _activeReceivers = new Dictionary<int, int>();

    internal void RegisterView(MinimapView view)
    {
        View = view;
        if (_texture != null)
            View.SetTexture(_texture);
        View.gameObject.SetActive(_enabled);

        foreach (var basePosition in _bases)
            AddBaseSprite(basePosition.Key, basePosition.Value);
        foreach (var tower in _towers)
            AddTowerSprite(tower.Key, tower.Value);
    }

    public void SetWorldBounds(Vector3 bottomRight, Vector3 topLeft)
    {
        _bottomRight = bottomRight;
        _topLeft = topLeft;
    }

    /// <summary>
    /// (0,0) is the bottom left corner of the level and (1,1) the top right, on the ground plane.
    /// </summary>
    public Vector2 WorldToNormalized(Vector3 worldPosition)
    {
        return new Vector2((worldPosition.x - _topLeft.x) / (_bottomRight.x - _topLeft.x),
                           (worldPosition.z - _bottomRight.z) / (_topLeft.z - _bottomRight.z));
    }

    public void SetMinimapTexture(Texture texture)
    {
        _texture = texture;
        if (View != null)
            View.SetTexture(texture);
    }

    public void EnableMinimap(bool enable)
    {
        _enabled = enable;
        if (View != null)
            View.gameObject.SetActive(enable);
    }

    public void RegisterBasePosition(Vector3 position, bool isMyTeam)
    {
        _bases.Add(new KeyValuePair<Vector3, bool>(position, isMyTeam));
        if (View != null)
            AddBaseSprite(position, isMyTeam);
    }

    public void RegisterTowerPosition(Vector3 position, int towerId)
    {
        _towers[towerId] = position;
        if (View != null)
            AddTowerSprite(towerId, position);
    }

    public void SetTowerOwner(bool isFriendly, int towerId, int team)
    {
        _towerColours[towerId] = team < 0 ? NEUTRAL_COLOUR : (isFriendly ? FRIENDLY_COLOUR : ENEMY_COLOUR);

        UISprite sprite;
        if (_towerSprites.TryGetValue(towerId, out sprite))
            sprite.color = _towerColours[towerId];
    }

    /// <summary>
    /// Flashes the friendly base markers.
    /// </summary>
    public void OnFriendlyBaseLowHealth()
    {
        foreach (UISprite sprite in _friendlyBaseSprites)
            View.Flash(sprite);
    }

    public void SetJammerActive(int playerId, bool active)
    {
        if (active)
            _jammedPlayers.Add(playerId);
        else
            _jammedPlayers.Remove(playerId);
    }

    /// <summary>
    /// Adds delta (+1 or -1) to the number of radar receivers the player has working.
    /// </summary>
    public void UpdatePlayer(int playerId, int delta)
    {
        int count;
        _activeReceivers.TryGetValue(playerId, out count);
        _activeReceivers[playerId] = Mathf.Max(0, count + delta);
    }

    void AddBaseSprite(Vector3 position, bool isMyTeam)
    {
        UISprite sprite = View.CreateSprite("Base");
        sprite.spriteName = MinimapViewSpritesData.Sprite_SameHeight;
        sprite.color = isMyTeam ? FRIENDLY_COLOUR : ENEMY_COLOUR;
        View.SetPositionOnMap(sprite, WorldToNormalized(position));
        if (isMyTeam)
            _friendlyBaseSprites.Add(sprite);
    }

    void AddTowerSprite(int towerId, Vector3 position)
    {
        UISprite sprite = View.CreateSprite("Tower" + towerId);
        sprite.spriteName = MinimapViewSpritesData.Sprite_SameHeight;
        Color colour;
        sprite.color = _towerColours.TryGetValue(towerId, out colour) ? colour : NEUTRAL_COLOUR;
        View.SetPositionOnMap(sprite, WorldToNormalized(position));
        _towerSprites[towerId] = sprite;
    }
}
