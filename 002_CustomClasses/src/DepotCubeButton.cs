using UnityEngine;

/// <summary>
/// One cube entry of the depot: its labels, buy and sell buttons and picture. The depot layout
/// fills it in.
/// </summary>
public sealed class DepotCubeButton : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel numberOwnesLabel;
    public UILabel softCurrencyLabel;
    public UILabel hardCurrencyLabel;
    public GameObject rpButton;
    public GameObject sellButton;
    public GameObject gcButton;
    public UISprite cubeSprite;

    internal CubeTypeID type;

    /// <summary>
    /// A fresh button starts with every buy and sell button showing.
    /// </summary>
    public void OnInstantiate()
    {
        rpButton.SetActive(true);
        sellButton.SetActive(true);
        gcButton.SetActive(true);
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
