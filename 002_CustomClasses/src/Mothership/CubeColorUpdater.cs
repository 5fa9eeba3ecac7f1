using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Shows an editor cube in incompatibleColour while it cannot be used on a megabot, and in its
    /// own colours otherwise.
    /// </summary>
    public sealed class CubeColorUpdater : MonoBehaviour
    {
        public Color incompatibleColour = new Color(1f, 0.2f, 0.2f, 1f);

        Renderer[] _renderers;
        Color[] _originalColours;
        bool _isIncompatibleWithMegabot;

        public bool isIncompatibleWithMegabot
        {
            get { return _isIncompatibleWithMegabot; }
            set
            {
                if (_isIncompatibleWithMegabot == value)
                    return;
                _isIncompatibleWithMegabot = value;
                UpdateColours();
            }
        }

        void UpdateColours()
        {
            if (_renderers == null)
            {
                _renderers = GetComponentsInChildren<Renderer>(true);
                _originalColours = new Color[_renderers.Length];
                for (int i = 0; i < _renderers.Length; i++)
                    _originalColours[i] = _renderers[i].material.color;
            }

            for (int i = 0; i < _renderers.Length; i++)
                _renderers[i].material.color = _isIncompatibleWithMegabot ? incompatibleColour : _originalColours[i];
        }
    }
}
