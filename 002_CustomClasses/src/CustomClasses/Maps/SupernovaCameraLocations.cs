using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// A level's Supernova camera position and rotation for each of the two teams.
    /// </summary>
    class SupernovaCameraLocations
    {
        public string levelName;
        public Vector3[] camPos = new Vector3[2];
        public Vector3[] camRot = new Vector3[2];
    }
}
