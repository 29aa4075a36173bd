/*
 * An asset holding a background sprite plus arrow and icon positions. The Has methods bounds-check
 * an index before a caller reads the arrays.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/RankingDistributionData", fileName = "RankingDistributionData")]
public sealed class RankingDistributionData : ScriptableObject
{
	[SerializeField]
	public Sprite backgroundSprite;

	[SerializeField]
	public Vector2[] arrowPositions;

	[SerializeField]
	public Vector2[] iconPositions;

	public bool HasIconPosition(int index)
	{
		// With three icon positions, index 3 or -1 returns false.
		if (0 <= index && index < iconPositions.Length)
		{
			return true;
		}
		return false;
	}

	public bool HasArrowPosition(int index)
	{
		if (0 <= index && index < arrowPositions.Length)
		{
			return true;
		}
		return false;
	}
}
