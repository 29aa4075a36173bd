/// <summary>
/// State of the connection to the server.
/// </summary>
public enum ConnectionState
{
    /// <summary>
    /// Disconnected is 0, so an unset state reads as disconnected.
    /// </summary>
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
    InitializingApplication = 4,
}
