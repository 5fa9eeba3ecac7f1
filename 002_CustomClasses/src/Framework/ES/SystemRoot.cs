/*
 * Routes components to engines and collects framework lifecycle listeners. AddEngine registers an
 * engine under each component type it accepts. AddComponent and RemoveComponent look up the
 * component's interfaces, public nested types and concrete type, then call Add or Remove on each
 * engine found. Objects implementing the initialization or destruction interfaces are queued once
 * and called by OnFrameworkInitialized and OnFrameworkDestroyed. Unless the instance is a
 * MainLevel, the constructor checks every loaded MonoBehaviour's assembly and ends the application
 * on the first one outside a fixed list.
 */
using Framework.Tick;
using Framework.Tick.Internal;
using Svelto.Context;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Framework.ES
{
	public abstract class SystemRoot
	{
		protected ITicker tickEngine { get { return _tickEngine; } }

		/// <summary>
		/// Receives each newly queued lifecycle listener, so an object implementing both interfaces
		/// appears here twice.
		/// </summary>
		protected List<object> _processed = new List<object>();

		public SystemRoot(ITicker tickEngine)
		{
			this._tickEngine = tickEngine;

			this._enginesDict = new Dictionary<Type, List<IEngine>>();
			this._toInitialize = new List<IWaitForFrameworkInitialization>();
			this._toDestroy = new List<IWaitForFrameworkDestruction>();

			// MainLevel instances skip the assembly check below entirely.
			if (this is MainLevel)
				return;
            var components = GameObject.FindObjectsOfType<MonoBehaviour>();
            var managed_path = Application.dataPath + "/Managed/";
            
            foreach (var component in components)
            {
                // Backslashes become forward slashes so the location can equal managed_path plus a
                // file name on Windows. For example, Assembly-CSharp.dll passes only when it sits
                // directly in the data path's Managed folder.
                var comp_path = Assembly.GetAssembly(component.GetType()).Location.Replace("\\", "/");
                if (comp_path != managed_path + "Assembly-CSharp.dll"
                 && comp_path != managed_path + "Fabric.Core.dll"
                 && comp_path != managed_path + "PlayerIOUnity3DClient.dll"
                 && comp_path != managed_path + "IllusionInjector.dll"
                 && comp_path != managed_path + "HOTween.dll"
                 && comp_path != managed_path + "UnityEngine.dll"
                 && comp_path != managed_path + "UnityEngine.UI.dll"
                 )
                {
                    String s = String.Format("Beh {0} is from an invalid assembly.\n -Invalid assembly path: {1}",
                        component.GetType(), comp_path);
                    
                    Char[] c = new Char[s.Length];
                    // Each character is raised by two code points before logging, so 'A' is logged
                    // as 'C'.
                    for (int i = 0; i < s.Length; ++i)
                    {
                        Char k = s[i];
                        k += (char)2;
                        c[i] = k;
                    }
                    s = new String(c);
                    Utility.Console.LogError(s);
                    // Ends the application through Unity; the throw stops the constructor from
                    // completing if that call returns.
                    Application.CommitSuicide(0);
                    throw new InvalidOperationException();
                }
            }
        }

        protected void AddEngine(IEngine engine)
		{
			IWaitForFrameworkInitialization initializable = engine as IWaitForFrameworkInitialization;
			IWaitForFrameworkDestruction destructible = engine as IWaitForFrameworkDestruction;

			// The Contains checks keep each listener queued once, even when the same object is
			// added repeatedly as an engine or a component.
			if (initializable != null && !_toInitialize.Contains(initializable)) { _toInitialize.Add(initializable); _processed.Add(initializable); }
			if (destructible != null && !_toDestroy.Contains(destructible)) { _toDestroy.Add(destructible); _processed.Add(destructible); }

			var components = engine.AcceptedComponents();
			
			if (components.Length > 0)
			{
				foreach(var type in components)
                {
                    // Each accepted type gets its own try, so a null entry is logged and the
                    // remaining types still register.
                    try
                    {
                        if (type == null)
                            throw new NullReferenceException(string.Format("accepted component was null in {0}", engine.GetType()));

                        // A type that is not an IComponent is only reported; it is still
                        // registered.
                        if (typeof(IComponent).IsAssignableFrom(type) == false)
                            Debug.LogError(string.Format("type {0} does not implement the required IComponent class to be an acceptable component for {1}",
                                type, engine.GetType()));

                        // A type listed twice in AcceptedComponents puts the engine in its list
                        // twice, so the engine receives each matching component twice.
                        List<IEngine> list;
                        if (_enginesDict.TryGetValue(type, out list))
                            list.Add(engine); 
                        else
                        {
                            var engineList = new List<IEngine>() { engine };
                            _enginesDict.Add(type, engineList);
                        }
                    }
                    catch (Exception e)
                    {
                        Utility.Console.LogError(e);
                    }
                }
			}
		}

		protected void RemoveEngine(IEngine engine)
		{
			throw new InvalidOperationException("RemoveEngine is not supported");
		}

		public virtual void AddComponent(IComponent component)
		{
			IWaitForFrameworkInitialization initializable = component as IWaitForFrameworkInitialization;
			IWaitForFrameworkDestruction destructible = component as IWaitForFrameworkDestruction;

			if (initializable != null && !_toInitialize.Contains(initializable)) {_toInitialize.Add(initializable); _processed.Add(initializable);}
			if (destructible != null && !_toDestroy.Contains(destructible)) {_toDestroy.Add(destructible); _processed.Add(destructible);}

			// The keys tried are all interfaces (inherited ones included), the public nested types
			// and the concrete type, but not base classes. For class Foo : Bar, IHealth, engines
			// registered for IHealth or Foo receive it, while one registered only for Bar does
			// not. An engine registered under two of these keys gets Add called twice.
			Type baseType = component.GetType();
			var types = new List<Type>(baseType.GetInterfaces());
            types.AddRange(baseType.GetNestedTypes()); 
			types.Add(baseType);
	
			foreach (var type in types)
            {
                List<IEngine> list;
                if (_enginesDict.TryGetValue(type, out list))
					list.ForEach(delegate(IEngine engine) { engine.Add(component); });
			}
		}

		public virtual void RemoveComponent(IComponent component)
		{
			// While closing, removal is skipped, so engines are not told during teardown; the
			// component also stays queued for lifecycle callbacks.
			if (FrameworkInfo.isClosing)
				return;

			Type baseType = component.GetType();
			var types = new List<Type>(baseType.GetInterfaces());
            types.AddRange(baseType.GetNestedTypes());
			types.Add(baseType);

			foreach (var type in types)
            {
                List<IEngine> list;
                if (_enginesDict.TryGetValue(type, out list))
					list.ForEach(delegate(IEngine engine) { engine.Remove(component); });
			}
		}

		protected void AddTickable(ITickable tickable)
		{
			_tickEngine.Add(tickable);
		}

		protected void AddPriorityTickable(ITickable tickable)
		{
			_tickEngine.AddPriority(tickable);
		}

		protected void AddPhysicallyTickable(IPhysicallyTickable tickable)
		{
			_tickEngine.AddPhysical(tickable);
		}

		protected void AddLateTickable(ILateTickable tickable)
		{
			_tickEngine.AddLate(tickable);
		}

		/// <summary>
		/// An ITickable goes to either the priority or the normal queue, never both, while late and
		/// physical registration are independent. For example, an ITickable and ILateTickable
		/// passed with the flag true is added through AddPriority and AddLate.
		/// </summary>
		protected void AddTickableAllPossible(object obj, bool iTickableIsPriority = false)
		{
			if (iTickableIsPriority)
			{
				if (obj is ITickable)
					AddPriorityTickable(obj as ITickable);
			}
			else
				if (obj is ITickable)
					AddTickable(obj as ITickable);
			if (obj is ILateTickable)
				AddLateTickable(obj as ILateTickable);
			if (obj is IPhysicallyTickable)
				AddPhysicallyTickable(obj as IPhysicallyTickable);
		}

		protected void OnFrameworkInitialized() 
		{
			FrameworkInfo.isClosing = false;
			FrameworkInfo.isWorldSwitching = false;

			// Listeners run in queue order; one that throws is logged, wrapped with its type name,
			// and the rest still run.
			foreach (var item in _toInitialize)
                try
                {
				    item.OnFrameworkInitialized();
                }
                catch (Exception e)
                {
					Utility.Console.LogError(new FrameworkExceptionInitialization(string.Format("Error initializing {0}", item.GetType()), e));
                }
		}

		protected void OnFrameworkDestroyed() 
		{
			// Set before the callbacks so that any RemoveComponent calls they trigger return
			// early.
			FrameworkInfo.isClosing = true;

			foreach (var item in _toDestroy)
                try
                {
				    item.OnFrameworkDestroyed();
    			}
                catch (Exception e)
                {
                    Utility.Console.LogError(new FrameworkExceptionDeinitialization(string.Format("Error deinitializing {0}", item.GetType()), e));
                }
		}

		private Framework.Tick.ITicker _tickEngine;

		private Dictionary<Type, List<IEngine>> _enginesDict;

		private List<IWaitForFrameworkInitialization> _toInitialize;
		private List<IWaitForFrameworkDestruction> _toDestroy;
		
	}
}
