/*
 * Exposes the cube depot as a full-screen, blurred GUI screen, forwarding show, hide and active
 * queries to its CubeDepot and raising OnShowCubeDepot after each show.
 */
using System;

internal sealed class CubeDepotDisplay : Framework.ES.IComponent, IGUIDisplay {
  public CubeDepot cubeDepot;

  public GuiScreens screenType { get { return GuiScreens.CubeDepot; } }
  public TopBarStyle topBarStyle { get { return TopBarStyle.FullScreenInterface; } }
  public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyGUINoSwitching; } }
  public bool isScreenBlurred { get { return true; } }

  public event Action OnShowCubeDepot = delegate() {
  };

  /// <summary>
  /// Always reports Showed.
  /// </summary>
  public GUIShowResult Show() {
    cubeDepot.Show();
    OnShowCubeDepot();

    return GUIShowResult.Showed;
  }

  public bool Hide() {
    cubeDepot.Hide();
    return true;
  }

  public bool IsActive() {
    return cubeDepot.IsActive();
  }
}
