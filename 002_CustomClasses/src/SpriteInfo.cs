/*
 * Plain holder pairing a transform and its UISprite with a starting position recorded when it is
 * constructed.
 */
using UnityEngine;

internal sealed class SpriteInfo
{
    public Transform T;
    public UISprite Sprite;
    public Vector3 StartingPos;

    public SpriteInfo(Transform t, UISprite s, Vector3 p)
    {
        T = t;
        Sprite = s;
        StartingPos = p;
    }
}
