/*
 * Opens the pause menu while Escape is held and handles its buttons: Confirm quits the application
 * and Cancel hides the menu again.
 */
using UnityEngine;
using System;
using Svelto.Communication.SignalChain;

public sealed class SetupSplashScreenPauseMenu : MonoBehaviour, IChainListener {
    public GameObject pauseMenuObject;
    void Update ()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            pauseMenuObject.SetActive(true);
            return;
        }
    }
    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            // A generic T cannot be cast straight to ButtonType, so the value goes through an
            // integer conversion first.
            ButtonType type = (ButtonType)(Convert.ToInt32(message));
            if (type == ButtonType.Confirm)
            {
                Application.Quit();
            }
            if (type == ButtonType.Cancel)
            {
                pauseMenuObject.SetActive(false);
            }
        }
    }
}
