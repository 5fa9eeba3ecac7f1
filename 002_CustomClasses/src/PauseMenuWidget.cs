/*
 * Owns the pause menu's GameObjects and passes button presses to the injected
 * IPauseMenuController. On Start the widget registers itself with the controller and hides
 * everything. Show then activates the panel for a MenuType and closes the quit dialog, and Hide
 * deactivates every panel. The first time the single-player panel is shown, two of its labels are
 * rewritten once to describe the respawn action and the current game mode.
 */
using System;
using Svelto.Communication.SignalChain;
using UnityEngine;

public sealed class PauseMenuWidget : MonoBehaviour, IChainListener {

    public GameObject pauseMenuObject;
    public GameObject quitConfirmDialog;

    public GameObject singlePlayerPauseMenuObject;
    public GameObject spectatorPauseMenuObject;

    public GameObject classicPauseMenuObject;

    [Svelto.IoC.Inject(true)] 
	public IPauseMenuController pauseMenuController { private get; set; }

    private bool _isActive = false;

    /// <summary>
    /// Messages arrive as a generic T. The type check filters for button presses, and
    /// Convert.ToInt32 turns the boxed enum back into a ButtonType. Other message types are
    /// ignored.
    /// </summary>
    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            var button = (ButtonType) Convert.ToInt32(message);
            pauseMenuController.Clicked(button);
        }
    }

    void Start()
    {
        // Registering here lets the controller's Show, Hide and IsActive reach this widget. Hide
        // then starts the menu closed.
        pauseMenuController.pauseMenu = this;

        Hide();
    }

    /// <summary>
    /// Latches that make each label rewrite run at most once per widget. As a result, the mode
    /// heading reflects the game mode and state at the first Show only.
    /// </summary>
    private bool _fixedSinglePlayerMenu = false;
    private bool _fixedRespawnsMenu = false;
    
	public void Show (MenuType state)
	{        
        _isActive = true;

     
		switch (state)
		{
			// Mothership and Respawns share the single-player panel and get both label rewrites;
			// SinglePlayer gets only the self-destruct rewrite.
			case MenuType.Mothership:
            case MenuType.Respawns:
				singlePlayerPauseMenuObject.SetActive(true);
                FixSingleplayerMenu();
                FixRespawnsMenu();
				break;

            case MenuType.SinglePlayer:
                singlePlayerPauseMenuObject.SetActive(true);
                FixSingleplayerMenu();
                break;
                
			case MenuType.Spectator:
				spectatorPauseMenuObject.SetActive(true);
				break;

			case MenuType.ClassicMode:
				classicPauseMenuObject.SetActive(true);
				break;
		}	

        quitConfirmDialog.SetActive(false);
	}

    private void FixSingleplayerMenu()
    {
        if(_fixedSinglePlayerMenu)
            return;

        _fixedSinglePlayerMenu = true;

        var labels = singlePlayerPauseMenuObject.GetComponentsInChildren<UILabel>();
        foreach( UILabel label in labels)
        {
            // The match ignores case, and only the first matching label is renamed because the
            // loop breaks.
            if(label.text.ToLower() == "self destruct")
            {
                label.text = "SELF DESTRUCT & RESPAWN";
                break;
            }
        }
    }

    private void FixRespawnsMenu()
    {
        if(_fixedRespawnsMenu)
            return;

        _fixedRespawnsMenu = true;

        var labels = singlePlayerPauseMenuObject.GetComponentsInChildren<UILabel>();
        foreach( UILabel label in labels)
        {
            // Any casing of the heading matches. Unlike the self-destruct rewrite, every matching
            // label is changed, since the loop does not break.
            if(label.text.ToUpper() == "//  PRACTICE MODE")
            {
                // Normal and MatchMode get their own heading and any other mode gets a generic
                // one. A replay then appends a suffix: MatchMode during a replay gives "//  MATCH
                // MODE [REPLAY]".
                switch(WorldSwitching.GetGameModeType())
                {
                    case GameModeType.Normal:
                        label.text = "//  BATTLE ARENA MODE";
                        break;

                    case GameModeType.MatchMode:
                        label.text = "//  MATCH MODE";
                        break;

                    default:
                        label.text = "//  BATTLE";
                        break;
                }

                if(WorldSwitching.GetGameState() == GameState.SimulationReplay)
                    label.text += " [REPLAY]";
            }
        }
    }

    public void Hide()
	{
        _isActive = false;

        singlePlayerPauseMenuObject.SetActive(false);
		spectatorPauseMenuObject.SetActive(false);
        pauseMenuObject.SetActive(false);
		quitConfirmDialog.SetActive(false);
		classicPauseMenuObject.SetActive(false);
	}

    public bool IsActive()
    {
        return _isActive;
    }

    public void ShowConfirmQuitDialog(bool show)
    {
        quitConfirmDialog.SetActive(show);
    }
}
