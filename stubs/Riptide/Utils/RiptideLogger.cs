// Stand-in for Riptide's logger set-up; the stand-in client has nothing to log.
namespace Riptide.Utils
{
	public delegate void LogMethod(string log);

	public static class RiptideLogger
	{
		public static void Initialize(LogMethod debugMethod, LogMethod infoMethod, LogMethod warningMethod, LogMethod errorMethod, bool includeTimestamps)
		{
		}
	}
}
