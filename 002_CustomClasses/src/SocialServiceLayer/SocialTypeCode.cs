/*
 * A byte-sized type code whose only value is Friend, at zero.
 */
namespace SocialServiceLayer
{
    public enum SocialTypeCode : byte
    {
        Friend = 0
    }
}
