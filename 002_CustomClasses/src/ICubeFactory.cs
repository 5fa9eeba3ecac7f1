/// <summary>
/// Common root of the editor and simulation cube factories.
/// </summary>
public interface ICubeFactory
{
}
