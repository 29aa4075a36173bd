//port from adx2
public enum QuestCampaignType
{
	/// <summary>
	/// Starts at 1; 0 matches no campaign.
	/// </summary>
	HalfConsumeStamina		= 1,	// スタミナ半分キャンペーン.
	FeverRateUp				= 2,	// フィーバー率UPキャンペーン.
	RareAppearanceRateUp	= 3,	// レア完成ウェポン出現率UPキャンペーン.
	DropRateUp				= 4,	// ドロップ率UPキャンペーン.
	ExpRateUp				= 5		// 経験値倍加キャンペーン.
}
