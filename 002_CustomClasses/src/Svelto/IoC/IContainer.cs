namespace Svelto.IoC
{
	public interface IContainer
	{
		IBinder<TContract> Bind<TContract>();

		/// <summary>
		/// Same as Bind&lt;TContract&gt;().AsSingle&lt;TContract&gt;().
		/// </summary>
		void BindSelf<TContract>() where TContract : new();

		/// <summary>
		/// Resolves the contract. An unbound concrete class is built new, with its dependencies
		/// injected; an unbound interface or abstract class throws.
		/// </summary>
		TContract Build<TContract>();

		/// <summary>
		/// Fills the [Inject] members of an object made elsewhere and returns it.
		/// </summary>
		TContract Inject<TContract>(TContract instance);
	}
}
