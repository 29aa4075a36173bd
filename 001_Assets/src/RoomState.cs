public enum RoomState
{
	Waiting,	// 募集中.
	Playing,	// バトル中.
}
