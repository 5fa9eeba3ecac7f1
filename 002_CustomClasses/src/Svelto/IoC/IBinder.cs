namespace Svelto.IoC
{
	/// <summary>
	/// Returned by IContainer.Bind: says what the contract resolves to.
	/// </summary>
	public interface IBinder<TContract>
	{
		/// <summary>
		/// One TImpl, built on first use and shared by every user of the contract (and of each other contract bound to TImpl).
		/// </summary>
		void AsSingle<TImpl>() where TImpl : TContract, new();

		/// <summary>
		/// The given object, injected the first time the contract is resolved.
		/// </summary>
		void AsInstance<TImpl>(TImpl instance) where TImpl : TContract;
	}
}
