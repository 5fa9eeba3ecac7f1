/// <summary>
/// The player's mouse preferences, kept in the persistent settings.
/// </summary>
internal sealed class MouseSettings
{
	const string TOGGLE_ZOOM_KEY = "MouseSettings.ToggleZoom";

	/// <summary>
	/// True when a click toggles the zoom, false when the zoom lasts while the button is held.
	/// </summary>
	public bool IsToggleZoom()
	{
		return PersistentSettings.GetBool(TOGGLE_ZOOM_KEY, false);
	}
}
