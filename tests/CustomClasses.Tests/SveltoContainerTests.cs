using System;
using System.Collections.Generic;
using CustomClasses.SveltoExt;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using Xunit;

#pragma warning disable CS0649 // the container sets the [Inject] fields

public class SveltoContainerTests
{
	public interface IService { }
	public class Service : IService { }
	public class OtherService : IService { }

	public class Client : IInitialize
	{
		[Inject] public IService service;
		[Inject] Service _privateField;
		[Inject] internal IContainer container { private get; set; }
		public bool sawDependencies;
		public int initializations;

		public Service privateField { get { return _privateField; } }
		public IContainer Container { get { return container; } }

		public void OnDependenciesInjected()
		{
			sawDependencies = service != null && _privateField != null && container != null;
			initializations++;
		}
	}

	public class DerivedClient : Client { }

	public class NeedsMissing { [Inject] public IDisposable missing; }
	public class OptionalMissing { [Inject(true)] public IDisposable missing; }

	public class A { [Inject] public B b; }
	public class B { [Inject] public A a; }

	public class Waiting : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
	{
		public int initialized, destroyed;
		public void OnFrameworkInitialized() { initialized++; }
		public void OnFrameworkDestroyed() { destroyed++; }
	}

	public class Command : ICommand
	{
		[Inject] public IService service;
		public readonly int value;
		public bool executed;

		public Command(int value) { this.value = value; }
		public Command() { }
		public void Execute() { executed = service != null; }
	}

	class Hooks : IContainerHooks
	{
		public readonly Dictionary<Type, Type> swaps = new Dictionary<Type, Type>();

		public void GetHookForInterfaceType(Type interfacingType, ref Type implementationType)
		{
			Type swap;
			if (swaps.TryGetValue(interfacingType, out swap))
				implementationType = swap;
		}
	}

	static ContextContainer NewContainer(List<object> processed = null, Hooks hooks = null)
	{
		return new ContextContainer(processed ?? new List<object>(), hooks ?? new Hooks());
	}

	[Fact]
	public void AsSingleBuildsOneInstanceOnFirstUse()
	{
		var container = NewContainer();
		container.Bind<IService>().AsSingle<Service>();

		var first = container.Build<IService>();

		Assert.IsType<Service>(first);
		Assert.Same(first, container.Build<IService>());
	}

	[Fact]
	public void ContractsBoundToOneTypeShareItsSingle()
	{
		var container = NewContainer();
		container.Bind<IService>().AsSingle<Service>();
		container.BindSelf<Service>();

		Assert.Same(container.Build<IService>(), container.Build<Service>());
	}

	[Fact]
	public void AsInstanceGivesTheObjectInjectedOnce()
	{
		var container = NewContainer();
		var client = new Client();
		container.Bind<IService>().AsSingle<Service>();
		container.Bind<Client>().AsInstance(client);

		container.Build<Client>();

		Assert.Same(client, container.Build<Client>());
		Assert.Equal(1, client.initializations);
	}

	[Fact]
	public void UnboundConcreteClassIsBuiltNewWithInjection()
	{
		var container = NewContainer();
		container.Bind<IService>().AsSingle<Service>();

		var client = container.Build<Client>();

		Assert.NotSame(client, container.Build<Client>());
		Assert.Same(container.Build<IService>(), client.service);
	}

	[Fact]
	public void NonPublicAndInheritedMembersAreFilledBeforeInitialize()
	{
		var container = NewContainer();
		container.Bind<IService>().AsSingle<Service>();
		container.BindSelf<Service>();

		var client = container.Build<DerivedClient>();

		Assert.NotNull(client.privateField);
		Assert.Same(container, client.Container);
		Assert.True(client.sawDependencies);
	}

	[Fact]
	public void InjectFillsAnObjectMadeElsewhereEachTime()
	{
		var container = NewContainer();
		container.Bind<IService>().AsSingle<OtherService>();
		var client = new Client();

		Assert.Same(client, container.Inject(client));
		container.Inject<object>(client);

		Assert.IsType<OtherService>(client.service);
		Assert.Equal(2, client.initializations);
	}

	[Fact]
	public void UnboundMemberStaysEmptyAndUnboundInterfaceIsNotBuilt()
	{
		var container = NewContainer();

		Assert.Null(container.Build<NeedsMissing>().missing);
		Assert.Null(container.Build<OptionalMissing>().missing);
		Assert.Throws<InvalidOperationException>(() => container.Build<IDisposable>());
	}

	[Fact]
	public void SinglesThatNeedEachOtherResolve()
	{
		var container = NewContainer();
		container.BindSelf<A>();
		container.BindSelf<B>();

		var a = container.Build<A>();

		Assert.Same(a, a.b.a);
	}

	[Fact]
	public void HooksSwapOrDropTheBoundType()
	{
		var hooks = new Hooks();
		hooks.swaps[typeof(IService)] = typeof(OtherService);
		hooks.swaps[typeof(Service)] = null;
		var container = NewContainer(hooks: hooks);
		container.Bind<IService>().AsSingle<Service>();
		container.BindSelf<Service>();

		Assert.IsType<OtherService>(container.Build<IService>());
		Assert.Null(container.Build<Service>());
	}

	[Fact]
	public void FrameworkStartAndStopReachInjectedObjectsTheRootDoesNotTell()
	{
		var processed = new List<object>();
		var container = NewContainer(processed);
		var told = container.Inject(new Waiting());
		var byRoot = container.Inject(new Waiting());
		processed.Add(byRoot);

		container.NotifyFrameworkInitialized();
		var late = container.Inject(new Waiting());
		container.NotifyFrameworkDeinitialized();

		Assert.Equal(1, told.initialized);
		Assert.Equal(1, told.destroyed);
		Assert.Equal(0, byRoot.initialized + byRoot.destroyed);
		Assert.Equal(1, late.initialized);
	}

	[Fact]
	public void BoundSingleThatWaitsForTheFrameworkIsCreatedByTheStartAndToldOnce()
	{
		var container = NewContainer();
		container.BindSelf<Waiting>();

		container.NotifyFrameworkInitialized();
		container.NotifyFrameworkDeinitialized();
		var waiting = container.Build<Waiting>();

		Assert.Equal(1, waiting.initialized);
		Assert.Equal(1, waiting.destroyed);
	}

	[Fact]
	public void CommandFactoryBuildsWithArgumentsAndInjects()
	{
		var container = NewContainer();
		container.Bind<IService>().AsSingle<Service>();
		var factory = new CommandFactory(container);
		Command executed = null;

		Assert.Equal(7, factory.Build<Command>(7).value);
		factory.Execute<Command>(command => executed = command);

		Assert.True(executed.executed);
	}
}
