/*
 * Builds a web storage request factory that, after the base constructor runs, adds relations
 * pairing three request interfaces with SinglePlayer_ request classes and a third type argument.
 */
using Services.Web;

namespace CustomClasses.ReplaySystem
{
    internal class ReplayWebStorageRequestFactory : WebStorageRequestFactory
    {
        public ReplayWebStorageRequestFactory() : base()
        {
            this.AddRelation<ISetRobotInGameRequest, SinglePlayer_SetRobotInGameRequest, float>();
            this.AddRelation<IReportLoseRequest, SinglePlayer_ReportLoseRequest, ReportLoseDependency>();
            this.AddRelation<ISaveDamagedCubesRequest, SinglePlayer_SaveDamagedCubesRequest, SaveDamagedCubesDependency>();
        }
    }
}
