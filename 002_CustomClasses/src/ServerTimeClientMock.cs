/*
 * Server-time source that reports Unity's local Time.time and discards assignments.
 */
using UnityEngine;

internal sealed class ServerTimeClientMock : IServerTimeClient
{
    public float time { get { return Time.time; } set { } }
}
