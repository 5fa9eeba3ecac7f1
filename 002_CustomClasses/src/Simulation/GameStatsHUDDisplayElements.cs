/*
 * Holds the four HUD text labels that GameStatsHUDDisplay fills in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Simulation
{
    class GameStatsHUDDisplayElements : MonoBehaviour
    {
        public Text protonivityLabelAlly;
        public Text protonivityLabelEnemy;
        public Text respawnLabelAlly;
        public Text respawnLabelEnemy;
    }
}
