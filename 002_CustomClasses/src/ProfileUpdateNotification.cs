/// <summary>
/// What changed on the player's profile at login, shown in the hub one dialog at a time: first
/// the removal of cubes that no longer exist, then a special reward. Each shows once.
/// </summary>
internal sealed class ProfileUpdateNotification
{
    public static bool removedObsoleteCubes;
    public static string specialRewardTitle;
    public static string specialRewardBody;

    public bool isReady { get; private set; }

    public ProfileUpdateNotification()
    {
        isReady = true;
    }

    /// <summary>
    /// Opens the next pending notification and returns true, or returns false when none is left.
    /// isReady turns true again when the player closes it.
    /// </summary>
    public bool ShowPendingNotification()
    {
        if (removedObsoleteCubes)
        {
            removedObsoleteCubes = false;
            Show("Robots Updated", "Cubes that are no longer in the game were removed from your robots.");
            return true;
        }

        if (string.IsNullOrEmpty(specialRewardTitle) == false || string.IsNullOrEmpty(specialRewardBody) == false)
        {
            string title = specialRewardTitle;
            string body = specialRewardBody;
            specialRewardTitle = null;
            specialRewardBody = null;
            Show(title, body);
            return true;
        }

        return false;
    }

    void Show(string title, string body)
    {
        isReady = false;
        ErrorWindow.ShowErrorWindow(new GenericErrorData(title ?? string.Empty, body ?? string.Empty, "OK", () => isReady = true));
    }
}
