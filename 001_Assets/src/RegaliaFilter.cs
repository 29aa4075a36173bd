/*
 * Row indices into the regalia filter flag table; Count is the number of rows.
 */
using System;
using UnityEngine;

public class RegaliaFilter
{
	public const int Type = 0;
	public const int Rank = 1;
	public const int Rare = 2;
	public const int EquipRealm = 3;
	public const int EquipJob = 4;
	public const int EquipAttribute = 5;
	public const int Composite = 6;
	public const int Evolution = 7;
	public const int Count = 8;
}
