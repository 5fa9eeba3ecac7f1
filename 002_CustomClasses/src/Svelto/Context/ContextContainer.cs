using System;
using System.Collections.Generic;
using System.Reflection;
using CustomClasses.SveltoExt;
using Svelto.IoC;

namespace Svelto.Context
{
	/// <summary>
	/// The scene container. A single binding gets its type through the hooks, which may swap it or
	/// drop it (the contract then resolves to null). Objects it injects that wait for the
	/// framework are told when it starts and stops, unless they are in processed: the root tells
	/// those itself. A single that waits for the framework is created when it starts, even if nothing
	/// resolves it. Contracts bound as singles of one type share its instance.
	/// </summary>
	public class ContextContainer : IContainer
	{
		readonly List<object> _processed;
		readonly IContainerHooks _hooks;
		readonly Dictionary<Type, Binding> _bindings = new Dictionary<Type, Binding>();
		readonly List<object> _waitingForFramework = new List<object>();
		readonly List<Type> _startWithFramework = new List<Type>();
		readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();
		bool _frameworkInitialized;

		static readonly Dictionary<Type, List<KeyValuePair<MemberInfo, InjectAttribute>>> _injectedMembers =
			new Dictionary<Type, List<KeyValuePair<MemberInfo, InjectAttribute>>>();

		public ContextContainer(List<object> processed, IContainerHooks hooks)
		{
			_processed = processed;
			_hooks = hooks;

			Bind<IContainer>().AsInstance(this);
		}

		public IBinder<TContract> Bind<TContract>()
		{
			return new Binder<TContract>(this);
		}

		public void BindSelf<TContract>() where TContract : new()
		{
			Bind<TContract>().AsSingle<TContract>();
		}

		public TContract Build<TContract>()
		{
			return (TContract)Resolve(typeof(TContract), false);
		}

		public TContract Inject<TContract>(TContract instance)
		{
			foreach (var member in InjectedMembers(instance.GetType()))
			{
				var field = member.Key as FieldInfo;
				var contract = field != null ? field.FieldType : ((PropertyInfo)member.Key).PropertyType;
				// A member gets only what this context bound; one it did not bind stays empty (not every scene binds every display).
				var dependency = Resolve(contract, true);

				if (dependency == null)
					continue;

				if (field != null)
					field.SetValue(instance, dependency);
				else
					((PropertyInfo)member.Key).SetValue(instance, dependency);
			}

			if (instance is IInitialize)
				(instance as IInitialize).OnDependenciesInjected();

			if ((instance is IWaitForFrameworkInitialization || instance is IWaitForFrameworkDestruction) &&
				_waitingForFramework.Contains(instance) == false)
			{
				_waitingForFramework.Add(instance);

				// Injected after the start: it is told at once, as the start has already passed.
				if (_frameworkInitialized && instance is IWaitForFrameworkInitialization && _processed.Contains(instance) == false)
					(instance as IWaitForFrameworkInitialization).OnFrameworkInitialized();
			}

			return instance;
		}

		public void NotifyFrameworkInitialized()
		{
			// A bound single that waits for the framework is there when it starts, resolved or not.
			// It is created before the start counts, so the start below tells it once.
			foreach (var contract in _startWithFramework.ToArray())
				Resolve(contract, true);

			_frameworkInitialized = true;

			foreach (var obj in _waitingForFramework.ToArray())
				if (obj is IWaitForFrameworkInitialization && _processed.Contains(obj) == false)
					(obj as IWaitForFrameworkInitialization).OnFrameworkInitialized();
		}

		public void NotifyFrameworkDeinitialized()
		{
			foreach (var obj in _waitingForFramework.ToArray())
				if (obj is IWaitForFrameworkDestruction && _processed.Contains(obj) == false)
					(obj as IWaitForFrameworkDestruction).OnFrameworkDestroyed();
		}

		object Resolve(Type contract, bool optional)
		{
			Binding binding;

			if (_bindings.TryGetValue(contract, out binding))
			{
				if (binding.provider != null && binding.provider.single == false)
					return Inject(binding.provider.Create(contract));

				if (binding.resolved == false)
				{
					// Marked and stored before the injection, so two singles that need each other
					// both resolve.
					binding.resolved = true;
					if (binding.provider != null && _singles.TryGetValue(binding.type, out binding.instance))
						return binding.instance;
					if (binding.provider != null)
						binding.instance = _singles[binding.type] = binding.provider.Create(contract);
					if (binding.instance != null)
						Inject(binding.instance);
				}

				return binding.instance;
			}

			// An optional dependency is only what this context bound. Engine objects are never made with new: like interfaces, they must be bound.
			if (optional)
				return null;

			if (contract.IsInterface || contract.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(contract))
			{
				throw new InvalidOperationException("Svelto.IoC: no binding for " + contract);
			}

			return Inject(Activator.CreateInstance(contract, true));
		}

		static List<KeyValuePair<MemberInfo, InjectAttribute>> InjectedMembers(Type type)
		{
			List<KeyValuePair<MemberInfo, InjectAttribute>> members;

			if (_injectedMembers.TryGetValue(type, out members))
				return members;

			members = new List<KeyValuePair<MemberInfo, InjectAttribute>>();

			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null; t = t.BaseType)
			{
				foreach (var field in t.GetFields(flags))
					AddIfInjected(field, members);
				foreach (var property in t.GetProperties(flags))
					AddIfInjected(property, members);
			}

			_injectedMembers[type] = members;

			return members;
		}

		static void AddIfInjected(MemberInfo member, List<KeyValuePair<MemberInfo, InjectAttribute>> members)
		{
			var attribute = member.GetCustomAttribute<InjectAttribute>();

			if (attribute != null)
				members.Add(new KeyValuePair<MemberInfo, InjectAttribute>(member, attribute));
		}

		class Binding
		{
			public IProvider provider;
			// The type that the hooks made of the bound one: the key of its shared single.
			public Type type;
			public object instance;
			public bool resolved;
		}

		class Binder<TContract> : IBinder<TContract>
		{
			readonly ContextContainer _container;

			public Binder(ContextContainer container)
			{
				_container = container;
			}

			public void AsSingle<TImpl>() where TImpl : TContract, new()
			{
				var provider = new HookedProvider<TImpl>(typeof(TContract), _container._hooks);
				bool isNull;

				provider.SetupTypeToCreate(out isNull);

				Type type = typeof(TImpl);
				_container._hooks.GetHookForInterfaceType(typeof(TContract), ref type);
				_container._bindings[typeof(TContract)] = new Binding { provider = isNull ? null : provider, type = type };

				if (typeof(IWaitForFrameworkInitialization).IsAssignableFrom(typeof(TImpl)))
					_container._startWithFramework.Add(typeof(TContract));
			}

			public void AsInstance<TImpl>(TImpl instance) where TImpl : TContract
			{
				_container._bindings[typeof(TContract)] = new Binding { instance = instance };
			}
		}
	}
}
