/*
 * Battle option bit flags; RealmBonus is bit 0, value 1.
 */
using System;

[Flags]
public enum BattleFlag
{
	RealmBonus	= 1 << 0
}
