public enum ResourceType
{
	Picture = 0,	// 画像 (取得の優先度として使う)
}
