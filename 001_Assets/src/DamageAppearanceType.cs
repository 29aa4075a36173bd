/// <summary>
/// Short-backed damage display kinds; zero, the default value, is None.
/// </summary>
public enum DamageAppearanceType : short
{
	None = 0,
	Normal = 1,
	Advantage = 2,
	Disadvantage = 3,
	Cure = 4,
	Poison = 5,
	Regist = 6,
	Miss = 7,
}
