namespace Svelto.IoC
{
	/// <summary>
	/// Called by the container once every [Inject] member of the object is filled.
	/// </summary>
	public interface IInitialize
	{
		void OnDependenciesInjected();
	}
}
