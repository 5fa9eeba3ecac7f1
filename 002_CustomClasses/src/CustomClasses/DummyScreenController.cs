using Framework.ES;

namespace CustomClasses
{
    /// <summary>
    /// Placeholder screen that only records whether it is shown. It blocks keyboard shortcuts while
    /// active.
    /// </summary>
    class DummyScreenController : IGUIDisplay, IComponent
    {
        public GuiScreens screenType
        {
            get { return GuiScreens.DummyScreen; }
        }


        public TopBarStyle topBarStyle
        {
            get { return TopBarStyle.Default; }
        }


        public ShortCutMode shortCutMode
        {
            get { return ShortCutMode.NoKeyboardInputAllowed; }
        }


        public bool isScreenBlurred
        {
            get { return false; }
        }

        bool _active;

        public bool Hide()
        {
            _active = false;
            // Hide always returns false, even though the screen becomes inactive.
            return false;
        }

        public bool IsActive()
        {
            return _active;
        }

        public GUIShowResult Show()
        {
            _active = true;
            return GUIShowResult.Showed;
        }
    }
}
