namespace Svelto.IoC
{
	/// <summary>
	/// A scene's root: it fills its container when built and is told when the scene's framework
	/// starts and stops.
	/// </summary>
	public interface ICompositionRoot
	{
		IContainer container { get; }

		void OnFrameworkInitialized();
		void OnFrameworkDestroyed();
	}
}
