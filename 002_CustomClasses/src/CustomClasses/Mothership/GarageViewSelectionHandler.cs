/*
 * Keeps colour rules for buttons, grouped by garage slot. SetSelectedSlot gives each button in the
 * selected slot its selection colour and every other button its original colour.
 */
using Svelto.DataStructures;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses.Mothership
{
    class GarageViewSelectionHandler
    {
        Dictionary<uint, FasterList<Rule>> _rulesPerSlot = new Dictionary<uint, FasterList<Rule>>();

        class Rule
        {
            public UIWidget widget;
            public UIButton associatedButton;
            public Color originalColor;
            public Color selectedColor;

            public Rule(UIWidget widget, UIButton associatedButton, Color originalColor, Color selectedColor)
            {
                this.widget = widget;
                this.associatedButton = associatedButton;
                this.originalColor = originalColor;
                this.selectedColor = selectedColor;
            }
        }

        internal void Clear()
        {
            // Empties each list but keeps the slot keys, so later Adds reuse the same lists.
            foreach (var pair in _rulesPerSlot)
            {
                pair.Value.Clear();
            }
        }

        public void Add(uint slotIdx, UIButton button, UIWidget widget, Color selectionColor)
        {
            if (_rulesPerSlot.TryGetValue(slotIdx, out var list) == false)
            {
                list = new FasterList<Rule>();
                _rulesPerSlot[slotIdx] = list;
            }

            // The original colour is read from the widget at Add time, not at selection time.
            Rule rule = new Rule(widget, button, widget.color, selectionColor);
            list.Add(rule);
        }

        public void SetSelectedSlot(uint selectedSlot)
        {
            // If the selected slot has no rules, every button goes back to its original colour.
            foreach (var pair in _rulesPerSlot)
            {
                uint slotIdx = pair.Key;

                foreach (var rule in pair.Value)
                {
                    if (slotIdx == selectedSlot)
                    {
                        rule.associatedButton.defaultColor = rule.selectedColor;
                    }
                    else
                    {
                        rule.associatedButton.defaultColor = rule.originalColor;
                    }
                }
            }
        }
    }
}
