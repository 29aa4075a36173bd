/*
 * A marker showing a bonus range's tier sprite, loaded lazily, and its maxPercent; for example, 10
 * becomes 10％.
 */
using UnityEngine;

public class RankingDistributionArrow : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite tierSprite;

	[SerializeField]
	private UILabel percentLabel;

	public void Prepare(RankingBonusRange bonusRange)
	{
		LazyLoadUtility.LazyLoad(tierSprite, bonusRange.TierSpritePath);
		percentLabel.text = string.Format("{0}％", bonusRange.maxPercent);
	}
}
