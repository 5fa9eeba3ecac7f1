using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// A team base shows the beam of the viewer's side: the ally beam on the local team's base,
    /// the enemy beam on the other.
    /// </summary>
    public sealed class BaseBeamTeamSwitcher : MonoBehaviour
    {
        public GameObject allyBeam;
        public GameObject enemyBeam;

        public void SwitchBeam(bool myTeam)
        {
            if (allyBeam != null)
                allyBeam.SetActive(myTeam);
            if (enemyBeam != null)
                enemyBeam.SetActive(!myTeam);
        }
    }
}
