/// <summary>
/// A MonoBehaviour marked with this is not handed to the context by the factories.
/// </summary>
public interface IDontInject
{
}
