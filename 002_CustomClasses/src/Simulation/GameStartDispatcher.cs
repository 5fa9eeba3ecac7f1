/*
 * Runs registered callbacks exactly once, at game start. A callback registered after the start
 * runs immediately instead of being queued.
 */
using System;

namespace Simulation
{
    sealed class GameStartDispatcher
    {
        bool _gameStarted = false;

        public void Register(Action callback)
        {
            if (_gameStarted)
            {
                callback();
            }
            else
            {
                _runWhenGameStarted += callback;
            }
        }

        public void Unregister(Action callback)
        {
            _runWhenGameStarted -= callback;
        }

        public void OnGameStart()
        {
            if (_gameStarted)
            {
                return;
            }
            _gameStarted = true;
            _runWhenGameStarted();
            // Clearing the event releases the callbacks, and later Register calls never reach it
            // because the started flag is already set.
            _runWhenGameStarted = null;
        }

        event Action _runWhenGameStarted = () => { };
    }
}
