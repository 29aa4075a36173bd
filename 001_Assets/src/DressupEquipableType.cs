public enum DressupEquipableType
{
	HeadHat = 1,	// 頭頂.
	HeadBand = 2,	// ハチマキ.
	HeadSide = 3,	// 横長.
	FaceMask = 4,	// マスク.
	FaceGlass = 5,	// メガネ.
	/// <summary>
	/// Neck is 6 here but 3 in DressupPositionType; don't cast between the two.
	/// </summary>
	Neck = 6,		// パンダ.
	Back = 7,		// おんぶひも.
	Tail = 8,		// 尻尾らしきもの.

	Skin = 99,		// スキン.
}
