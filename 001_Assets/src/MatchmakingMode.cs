/// <summary>
/// Type of matchmaking that a PhotonNetwork.JoinRandom call will attempt.
/// </summary>
/// <remarks>Used in: OpJoinRandomRoom.</remarks>
public enum MatchmakingMode : byte
{
    /// <summary>Fills up rooms (oldest first) to get players into as few rooms as possible.</summary>
    FillRoom,
    /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
    SerialMatching,
    /// <summary>Joins a (fully specified) room at random. Mind that you might not be able to re-join a room afterwards, if that room is closed or full!</summary>
    RandomMatching,
}
