using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// Gives the level's two team camera nodes to the Supernova camera setup.
    /// </summary>
    class SupernovaCameraData : MonoBehaviour
    {
        public Transform cameraPositionNodeTeam0;
        public Transform cameraPositionNodeTeam1;

        public SupernovaCameraLocations GetCameraLocations()
        {
            SupernovaCameraLocations data = new SupernovaCameraLocations();
            // Both nodes must be assigned, since both are read below.
            DesignByContract.Check.Require(cameraPositionNodeTeam0 != null, "Supernova camera position node for team 0 not setup");
            DesignByContract.Check.Require(cameraPositionNodeTeam1 != null, "Supernova camera position node for team 1 not setup");
            data.levelName = LobbyClientUnity.levelToEnter;
            // note swapping of team 1 and team 0
            // this is because the camera values are supplied to use it as the fake team 1 camera
            // but what we have here is the -actual- position node, so we need to swap them
            data.camPos[0] = cameraPositionNodeTeam1.position;
            data.camRot[0] = cameraPositionNodeTeam1.eulerAngles;
            data.camPos[1] = cameraPositionNodeTeam0.position;
            data.camRot[1] = cameraPositionNodeTeam0.eulerAngles;
            return data;
        }
    }
}
