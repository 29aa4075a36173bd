/// <summary>
/// Pairs a player index with a stamp id, both set only through the constructor.
/// </summary>
public struct StampMessage
{
    public StampMessage(int playerIndex, int stampId)
    {
        PlayerIndex = playerIndex;
        StampId = stampId;
    }
    
    public int PlayerIndex { get; private set; }
    public int StampId { get; private set; }
}
