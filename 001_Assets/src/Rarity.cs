public enum Rarity
{
	PrismRare	= 4,
	Starry		= 5,
}
