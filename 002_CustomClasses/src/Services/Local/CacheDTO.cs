/*
 * Static fields that share raw hint-progress bytes and robot drag data.
 */
namespace Services.Local
{
    static class CacheDTO
    {
        internal static byte[] hintProgresses;
        internal static RobotDragData robotDragData;
    }
}
