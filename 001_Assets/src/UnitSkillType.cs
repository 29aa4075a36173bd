public enum UnitSkillType
{
	None	= 0,
}
