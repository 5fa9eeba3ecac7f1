/*
 * Runs registered key actions from the tick loop: each action fires once when its key goes down
 * and repeats at a set interval once the key has been held long enough. Tick passes control to
 * every KeybindAction, which keeps its own hold and repeat timers from Unity's frame delta rather
 * than the tick's value.
 */
using System;
using System.Collections.Generic;
using Framework.Tick;
using UnityEngine;

namespace CustomClasses.Utils
{
    internal class KeybindHandler : ITickable
    {
        private List<KeybindAction> _keybindActions;

        public KeybindHandler()
        {
            this._keybindActions = new List<KeybindAction>();
        }

        public void RegisterKeybind(KeyCode key, Action action, float holdTime, float repetitionTime)
        {
            this._keybindActions.Add(
                new KeybindAction(key, action, holdTime, repetitionTime)
            );
        }

        public void ClearKeybinds()
        {
            this._keybindActions.Clear();
        }

        public void Update()
        {
            if (this._keybindActions.Count == 0)
                return;
            // An action that registers or clears keybinds while this loop runs makes the list
            // enumerator throw.
            foreach (var action in this._keybindActions)
            {
                action.Update();
            }
        }

        public void Tick(float deltaSec)
        {
            this.Update();
        }
    
        public class KeybindAction
        {
            public KeyCode key;
            public Action action;
            public float holdTime;
            public float repetitionTime;
            private float _holdTimer;
            private float _repitionTimer;

            public KeybindAction(KeyCode key, Action action, float holdTime, float repetitionTime)
            {
                this.key = key;
                this.action = action;
                this.holdTime = holdTime;
                this.repetitionTime = repetitionTime;
            }

            public void Update()
            {
                if (Input.GetKeyDown(this.key))
                {
                    this.action.Invoke();
                    this._holdTimer = 0f;
                }

                if (Input.GetKey(this.key))
                {
                    this._holdTimer += Time.deltaTime;
                    this._repitionTimer += Time.deltaTime;

                    // The repeat timer is not reset on key down, so it carries over between
                    // presses. With hold time 0.5 and repeat time 0.1, a held key fires on press,
                    // again once 0.5 seconds have passed, then about every 0.1 seconds.
                    if (this._repitionTimer >= this.repetitionTime && this._holdTimer >= this.holdTime)
                    {
                        this.action.Invoke();
                        this._repitionTimer = 0f;
                    }
                }
            }
        }
    }
}
