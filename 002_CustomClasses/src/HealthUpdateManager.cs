/// <summary>
/// Built with the battle's services; robot health is tracked by HealthTracker and nothing in the
/// scripts calls this class.
/// </summary>
internal sealed class HealthUpdateManager
{
}
