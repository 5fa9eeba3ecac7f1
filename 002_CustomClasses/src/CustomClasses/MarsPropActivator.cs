/*
 * After framework start, finds the object named Mars_Planet and shows or hides its third child
 * from the RenderMarsInMothership graphics setting; HideMars later deactivates the whole planet.
 */
using UnityEngine;
using Svelto.Context;

namespace CustomClasses
{
    class MarsPropActivator : IWaitForFrameworkInitialization
    {
        GameObject _marsSurface;
        GameObject _marsPlanet;

        public void OnFrameworkInitialized() {
            _marsPlanet = GameObject.Find("Mars_Planet");
            if (_marsPlanet) {
                // The child is taken by index 2, so the planet's child order matters.
                _marsSurface = _marsPlanet.transform.GetChild(2).gameObject;

                if (_marsSurface != null) {
                    _marsSurface.SetActive(Config.Current.Graphics.RenderMarsInMothership);
                }
            }
        }

        public void HideMars() {
            if (_marsPlanet != null) {
                _marsPlanet.SetActive(false);
            }
        }
    }
}
