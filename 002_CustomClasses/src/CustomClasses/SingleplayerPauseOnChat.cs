using Svelto.Context;
using Svelto.IoC;


namespace CustomClasses
{
    class SingleplayerPauseOnChat : IWaitForFrameworkInitialization
    {
        [Inject(true)]
        public ChatDisplay chat { private get; set; }

        [Inject(true)] 
        public IPauseManager pauseManager { private get; set; }
        
        public void OnFrameworkInitialized()
        {
            // The config is read only once. Toggling it later has no effect until the next
            // initialization.
            if (Config.Current.Chat.PauseGameInSingleplayerWhenOpen)
            {
                chat.OnChatOpenStatus += ChatStatusChanged;
            }
        }

        /// <summary>
        /// Chat opening pauses the game and closing it unpauses, so the pause state mirrors chat
        /// visibility.
        /// </summary>
        void ChatStatusChanged(bool enabled)
        {
            pauseManager.Pause(enabled);
        }
    }
}
