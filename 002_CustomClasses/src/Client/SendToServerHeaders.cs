namespace Client
{
    /// <summary>
    /// Riptide message ids the client sends; id 0 carries network events.
    /// </summary>
    enum SendToServerHeaders : ushort
    {
        CLIENT_DATA_SENDER = 1
    }
}
