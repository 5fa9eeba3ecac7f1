/*
 * Sends a player-move analytics event the first time vertical or horizontal input is non-zero; the
 * flag is static, so one event is sent in total, not one per instance.
 */
using Framework.ES;

sealed class UserInputAnalyticsWorkshop : IComponent, IHandleCharacterInput, IInputComponent
{
    static bool _inputAlreadySent;

    public void HandleCharacterInput(InputCharacterData input)
    {
        if (!_inputAlreadySent)
        {
            if (input[CharacterInputAxis.VERTICAL] != 0f || input[CharacterInputAxis.HORIZONTAL] != 0f)
            {
                AnalyticsEvent.BI_PlayerMove();
                _inputAlreadySent = true;
            }
        }
    }

    public void Destroy()
    {
        
    }
}
