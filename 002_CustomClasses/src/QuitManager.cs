using UnityEngine;

internal static class QuitManager
{
    public static void Quit()
    {
        Application.Quit();
    }
}
