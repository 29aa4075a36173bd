/// <summary>
/// Enum for Join over server calls. Join only succeeds if the room exists (not null).
/// </summary>
public enum JoinMode : byte
{
    /// <summary>Only join a room if it's available (exists and is not full, closed, etc.)</summary>
    Default,
    /// <summary>Join a room if it exists or create it if it doesn't (as long as room name is not null).</summary>
    CreateIfNotExists,
    /// <summary>Join a room if it exists or create it if it doesn't (room name can't be null).If actor(user) name
    /// is already used in room (and not inactive), the server returns an error.</summary>
    JoinOrRejoin,
    /// <summary>
    /// ゲームに復帰する
    /// </summary>
    RejoinOnly
}
