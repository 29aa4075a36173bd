/// <summary>
/// Possible Types of Lobbies that the server can refer to.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>Use this type to let the server apply it's default (can be "Default" or "SQLLobby" if configured).</summary>
    Default = 0,
    /// <summary>Use this type to let the server apply it's SQLLobby (if configured). SQL lobbies allow more complex matchmaking.</summary>
    SqlLobby = 2,
    /// <summary>Use this type to let the server apply it's AsyncRandomLobby.</summary>
    AsyncRandomLobby = 3,
}
