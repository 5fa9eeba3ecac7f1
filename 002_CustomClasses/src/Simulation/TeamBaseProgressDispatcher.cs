using System;
using System.Collections.Generic;

namespace Simulation
{
    /// <summary>
    /// Keeps the capture progress of each team's base as the server reports it and passes every
    /// change on to listeners.
    /// </summary>
    internal sealed class TeamBaseProgressDispatcher
    {
        public event Action<int, float> onBaseProgressChanged = delegate { };
        public event Action<int> onCaptureStarted = delegate { };
        public event Action<int> onCaptureStopped = delegate { };
        public event Action<int> onCaptureReset = delegate { };
        public event Action<int> onSectionComplete = delegate { };
        public event Action<int> onFinalSectionComplete = delegate { };

        readonly Dictionary<int, float> _progress = new Dictionary<int, float>();
        readonly Dictionary<int, int> _sectionsComplete = new Dictionary<int, int>();

        public void OnBaseProgressChanged(int team, float progress)
        {
            _progress[team] = progress;
            onBaseProgressChanged(team, progress);
        }

        public void OnCaptureStarted(int team)
        {
            onCaptureStarted(team);
        }

        public void OnCaptureStopped(int team)
        {
            onCaptureStopped(team);
        }

        public void OnCaptureReset(int team)
        {
            _progress[team] = 0f;
            _sectionsComplete[team] = 0;
            onCaptureReset(team);
        }

        public void OnSectionComplete(int team)
        {
            _sectionsComplete[team] = GetSectionsComplete(team) + 1;
            onSectionComplete(team);
        }

        public void OnFinalSectionComplete(int team)
        {
            onFinalSectionComplete(team);
        }

        public float GetProgress(int team)
        {
            float progress;
            _progress.TryGetValue(team, out progress);
            return progress;
        }

        public int GetSectionsComplete(int team)
        {
            int sections;
            _sectionsComplete.TryGetValue(team, out sections);
            return sections;
        }
    }
}
