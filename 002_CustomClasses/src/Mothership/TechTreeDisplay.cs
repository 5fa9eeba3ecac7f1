/*
 * Presents the TechTree as the full-screen, blurred tech-tree screen that allows only GUI
 * shortcuts without screen switching. It forwards Show, Hide, IsActive and Refresh to the techTree
 * field, which must be assigned before any of them is called; Hide always reports success.
 */
using Framework.ES;
using System;

namespace Mothership
{
    internal sealed class TechTreeDisplay : IComponent, IGUIDisplay
    {
        public TechTree techTree;
        /// <summary>
        /// Initialised with an empty delegate so Show can raise it without a null check.
        /// </summary>
        public event System.Action OnShowTechTree = delegate { };

        public GuiScreens screenType
        {
            get { return GuiScreens.TechTree; }
        }

        public TopBarStyle topBarStyle
        {
            get { return TopBarStyle.FullScreenInterface; }
        }

        public ShortCutMode shortCutMode
        {
            get { return ShortCutMode.OnlyGUINoSwitching; }
        }

        public bool isScreenBlurred
        {
            get { return true; }
        }

        public GUIShowResult Show()
        {
            techTree.Show();
            OnShowTechTree();
            return GUIShowResult.Showed;
        }

        public bool Hide()
        {
            techTree.Hide();
            return true;
        }

        public bool IsActive()
        {
            return techTree.IsActive();
        }

        internal void Refresh()
        {
            techTree.Refresh();
        }
    }
}
