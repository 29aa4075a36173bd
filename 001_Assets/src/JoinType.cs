/// <summary>
/// No access modifier, so the enum is internal to its assembly.
/// </summary>
enum JoinType
{
    /// <summary>CreateRoom</summary>
    CreateRoom,
    /// <summary>JoinRoom</summary>
    JoinRoom,
    /// <summary>JoinRandomRoom</summary>
    JoinRandomRoom, // specific values are not important (but should be unique and get into 1 byte)
    /// <summary>JoinOrCreateRoom</summary>
    JoinOrCreateRoom,
}
