/*
 * Fills a Text label with the string the injected binding reader returns for the axis name, once
 * dependencies have been injected.
 */
using CustomClasses.InputSystem;

using Svelto.IoC;

using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI
{
    class KeybindDisplay : MonoBehaviour, IInitialize
    {
        public string axisName;
        public Text bindingText;

        [Inject]
        InputBindingReader bindingReader { get; set; }

        public void OnDependenciesInjected()
        {
            // Falls back to a Text on the same GameObject; if neither is present, or no reader was
            // injected, the label is left unchanged.
            if (this.bindingText == null)
            {
                this.bindingText = this.GetComponent<Text>();
            }
            
            if (bindingReader != null)
            {
                if (bindingText != null)
                {
                    this.bindingText.text = bindingReader.Get(axisName);
                }
            }
        }
    }
}
