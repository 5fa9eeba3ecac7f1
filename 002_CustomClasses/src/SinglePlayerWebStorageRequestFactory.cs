/*
 * Maps the robot-in-game and report-lose request interfaces to their single-player implementations
 * on top of the base web storage factory.
 */
using Services.Web;

internal class SinglePlayerWebStorageRequestFactory : WebStorageRequestFactory
{
    public SinglePlayerWebStorageRequestFactory()
    {
        AddRelation<ISetRobotInGameRequest, SinglePlayer_SetRobotInGameRequest, float>();
        AddRelation<IReportLoseRequest, SinglePlayer_ReportLoseRequest, ReportLoseDependency>();
    }
}
