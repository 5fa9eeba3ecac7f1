using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The loading bar of the battle lobby. Every robot, base or tower that finishes preloading
    /// moves it part of the way towards PRELOAD_SHARE; Fill completes it once all is loaded.
    /// </summary>
    public sealed class LobbyProgressBar : MonoBehaviour
    {
        const float PRELOAD_SHARE = 0.9f;
        const float STEP = 0.2f;

        public UISlider progressBar;
        public UILabel statusLabel;

        MachinePreloader _machinePreloader;
        NormalModePreloader _teamBasePreloader;
        float _progress;

        internal void Initialise(MachinePreloader machinePreloader, NormalModePreloader teamBasePreloader)
        {
            _machinePreloader = machinePreloader;
            _teamBasePreloader = teamBasePreloader;

            _machinePreloader.OnEachMachinePreloaded += OnMachinePreloaded;
            if (_teamBasePreloader != null)
            {
                _teamBasePreloader.OnTeamBasePreloaded += OnMachinePreloaded;
                _teamBasePreloader.OnTowerPreloaded += OnMachinePreloaded;
            }
            SetProgress(0f);
        }

        public void Fill()
        {
            SetProgress(1f);
        }

        public void SetConnectingToServer()
        {
            if (statusLabel != null)
                statusLabel.text = "CONNECTING TO SERVER";
        }

        void OnMachinePreloaded(int count)
        {
            SetProgress(Mathf.Lerp(_progress, PRELOAD_SHARE, STEP));
        }

        void SetProgress(float progress)
        {
            _progress = progress;
            if (progressBar != null)
                progressBar.value = progress;
        }

        void OnDestroy()
        {
            if (_machinePreloader != null)
                _machinePreloader.OnEachMachinePreloaded -= OnMachinePreloaded;
            if (_teamBasePreloader != null)
            {
                _teamBasePreloader.OnTeamBasePreloaded -= OnMachinePreloaded;
                _teamBasePreloader.OnTowerPreloaded -= OnMachinePreloaded;
            }
        }
    }
}
