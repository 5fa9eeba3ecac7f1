/*
 * Lets non-MonoBehaviour components draw immediate-mode GUI by relaying Unity's OnGUI calls. The
 * first accepted IDrawGUI creates a "GUI Drawer" GameObject. Its GUIDrawerBehaviour forwards each
 * OnGUI call to OnGUICallback, which runs DrawGUI on every registered drawer.
 */
namespace CustomClasses.Utils
{
    using System;
    using CustomClasses.UI;
    using Framework.ES;
    using Svelto.DataStructures;
    using Utility;
    using UnityEngine;
    using Console = Utility.Console;

    /// <summary>
    /// Handles GUI drawing for Svelto managed classes.
    /// </summary>
    internal class GUIDrawerEngine : IEngine
    {
        private bool _isInitialized = false;

        private FasterList<IDrawGUI> _drawers = new FasterList<IDrawGUI>();

        public Type[] AcceptedComponents()
        {
            return new Type[]
            {
                typeof(IDrawGUI),
            };
        }

        public void Add(IComponent obj)
        {
            // MonoBehaviours are rejected with a logged error and never added, so Remove ignores
            // them as well.
            if (obj is MonoBehaviour)
            {
                Console.LogError(new InvalidOperationException(string.Format(
                    "[{0}] Attempted to add {1} but it extends MonoBehaviour, which is not supported. Just use the OnGUI function for MonoBehaviours without implementing the {2} interface.",
                    GetType().Name,
                    obj.GetType(),
                    typeof(IDrawGUI))));
                return;
            }

            // The host object is created once, lazily, when the first drawer is accepted.
            if (!_isInitialized)
            {
                Initialize();
            }
            _drawers.Add(obj as IDrawGUI);
        }

        public void Remove(IComponent obj)
        {
            if (obj is MonoBehaviour)
            {
                return;
            }

            _drawers.Remove(obj as IDrawGUI);
        }

        private void Initialize()
        {
            var gameObject = new GameObject("GUI Drawer");
            var behaviour = gameObject.AddComponent<GUIDrawerBehaviour>();
            // Unity can call OnGUI several times per frame, so each drawer's DrawGUI may also run
            // more than once per frame.
            behaviour.RegisterCallback(OnGUICallback);
            _isInitialized = true;
        }

        private void OnGUICallback()
        {
            // The count is read before the loop, so drawers added while drawing wait for the next
            // OnGUI call.
            var count = _drawers.Count;
            var drawers = _drawers.ToArrayFast();
            for (var i = 0; i < count; i++) // One reason this isn't a foreach - preventing modifications invalidating the enumerator
            {
                var drawGUI = drawers[i];

                // Null entries are skipped. A failing drawer is logged with its type, and the
                // remaining drawers still draw.
                if (drawGUI != null)
                {
                    try
                    {
                        drawGUI.DrawGUI();
                    }
                    catch (Exception e)
                    {
                        Console.LogError(new Exception(string.Format("Error drawing GUI on {0}", drawGUI.GetType()), e));
                    }
                }
            }
        }
    }
}
