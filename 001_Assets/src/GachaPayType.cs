public enum GachaPayType
{
	/// <summary>
	/// Starts at 1; 0 matches no member.
	/// </summary>
	Stone			= 1,	// 石
	Point			= 2,	// 無料ポイント.
	Ticket			= 3,	// チケット.
	TicketLink		= 4,	// チケット（リンク）.
}
