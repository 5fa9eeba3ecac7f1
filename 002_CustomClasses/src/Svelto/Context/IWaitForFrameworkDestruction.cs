namespace Svelto.Context
{
	/// <summary>
	/// Told when the scene's framework shuts down.
	/// </summary>
	public interface IWaitForFrameworkDestruction
	{
		void OnFrameworkDestroyed();
	}
}
