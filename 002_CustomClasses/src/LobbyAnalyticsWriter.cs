/*
 * Calls a write callback once every sendRate seconds of accumulated frame time, resetting the
 * timer after each call.
 */
using System;

internal sealed class LobbyAnalyticsWriter
{
    private Action WriteQueueData;

    private float _sendTimer;

    private float _sendRate;

    public LobbyAnalyticsWriter(Action writeQueueData, float sendRate)
    {
        WriteQueueData = writeQueueData;
        _sendRate = sendRate;
        _sendTimer = 0;
    }

    public void Update(float deltaTime)
    {
        // With a sendRate of zero or less this test never passes, so the callback never runs.
        if(_sendTimer < _sendRate)
        {
            _sendTimer += deltaTime;

            if (_sendTimer >= _sendRate)
            {
                WriteQueueData();

                _sendTimer = 0;
            }
        }
    }
}
