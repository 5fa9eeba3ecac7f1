/*
 * Declares an empty sealed class with no members, state or behaviour.
 */
namespace CubeDepotMessage
{
	public sealed class UpdateMe
	{
	}
}
