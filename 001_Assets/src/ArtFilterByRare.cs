public enum ArtFilterByRare
{
	/// <summary>
	/// R1 is 0, so the member value is the star count minus one.
	/// </summary>
	R1,		// R1 ☆1 ★
	R2,		// R2 ☆2 ★★
	R3,		// R3 ☆3 ★★★
	R4,		// R4 ☆4 ★★★★
	R5,		// R5 ☆5 ★★★★★
}
