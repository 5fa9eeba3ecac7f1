/// <summary>
/// Receives a PauseMenuWidget through a setter and handles clicks by ButtonType.
/// </summary>
public interface IPauseMenuController
{
    PauseMenuWidget pauseMenu { set; }

    void Clicked(ButtonType buttonType);
}
