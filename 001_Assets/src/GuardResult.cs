/// <summary>
/// Guard outcomes numbered in separate bands: 0–2, 100–101 and 200–202.
/// </summary>
public enum GuardResult
{
	None = 0,
	Good = 1,
	Perfect = 2,
	Perfect2 = 100,
	Perfect3 = 101,
	Untouched = 200,
	Miss = 201,
	Dodge = 202,
}
