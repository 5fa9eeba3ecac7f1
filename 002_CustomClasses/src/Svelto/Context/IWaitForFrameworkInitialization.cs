namespace Svelto.Context
{
	/// <summary>
	/// Told once the scene's framework has finished setting up.
	/// </summary>
	public interface IWaitForFrameworkInitialization
	{
		void OnFrameworkInitialized();
	}
}
