/*
 * Damage bit flags, one bit each, combined with OR, e.g. Critical|Guard = 5.
 */
using System;

[Flags]
public enum DamageFlag
{
	Critical			= 1 << 0,
	DamageMotion		= 1 << 1,
	Guard				= 1 << 2,
	UseKeyFrameEffect	= 1 << 3,
	DamageNumber		= 1 << 4,
	JustKill			= 1 << 5,
}
