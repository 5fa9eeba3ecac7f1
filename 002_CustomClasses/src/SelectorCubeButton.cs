/*
 * Data-only component holding a cube type and the labels, sprite and root that display it.
 */
using UnityEngine;

public sealed class SelectorCubeButton : MonoBehaviour
{
    public CubeTypeID type;
    public UILabel nameLabel;
    public UILabel numberOwnesLabel;
    public UISprite cubeSprite;
    public GameObject buttonRoot;

}
