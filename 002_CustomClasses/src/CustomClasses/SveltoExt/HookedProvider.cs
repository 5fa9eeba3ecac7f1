/*
 * A Svelto provider for contract T whose concrete type container hooks can swap. SetupTypeToCreate
 * must run before Create: it starts from T, lets the hooks replace the type, and reports whether
 * none is left.
 */
using System;
using Svelto.IoC;

namespace CustomClasses.SveltoExt
{
	public class HookedProvider<T> : IProvider, IProvider<T> where T : new()
	{
		public Type contract
		{
			get
			{
				return typeof(T);
			}
		}
		public bool single
		{
			get
			{
				return true;
			}
		}

		public HookedProvider(Type interfaceType, IContainerHooks hooks)
		{
			_interfaceType = interfaceType;
			_hooks = hooks;
		}

		internal void SetupTypeToCreate(out bool isNull)
		{
			_typeToCreate = contract;
			_hooks.GetHookForInterfaceType(_interfaceType, ref _typeToCreate);
			isNull = _typeToCreate == null;
		}

		public object Create(Type containerContract)
		{
			// The container contract is ignored; the type chosen in SetupTypeToCreate is built
			// with its parameterless constructor.
			return Activator.CreateInstance(_typeToCreate);
		}

		IContainerHooks _hooks;
		Type _interfaceType;
		Type _typeToCreate;
	}
}
