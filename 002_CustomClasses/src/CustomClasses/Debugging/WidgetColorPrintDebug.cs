/*
 * Logs the assigned UIWidget's color to the console every frame; Initialize must supply the widget
 * before the first Update.
 */
using UnityEngine;

namespace CustomClasses.Debugging
{
    internal class WidgetColorPrintDebug : MonoBehaviour
    {
        private UIWidget _widget;

        public void Initialize(UIWidget widget)
        {
            this._widget = widget;
        }

        private void Update()
        {
            Utility.Console.Log($"Color: {_widget.color}");
        }
    }
}
