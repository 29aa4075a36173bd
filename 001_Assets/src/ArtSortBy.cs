using System;

public enum ArtSortBy
{
	/// <summary>
	/// Numbers follow declaration order; inserting a member renumbers every member after it.
	/// </summary>
	BaseEffect, // 効果
	Evolution, // 強化回数
	Rare,
	Type, // 役割
	Attribute, // 属性
	Level,
	HP,
	Attack,
	Speed,
}
