/*
 * Fills one pooled guild-battle history row from a GuildBattleHistoryData. Child transforms are
 * found by path under the row and cached on first use. Prepare sets the title and then fills two
 * identical info blocks, with the own guild in Info1 and the enemy in Info2. Each block gets an
 * icon, rank, GR, GP, guild name and a result sprite.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class GuildBattleHistoryListItem : MonoBehaviour
{
	private bool isPrepared = false;

	private Transform plateTransform;
	private Transform info1Transform;
	private Transform info2Transform;

	private GuildBattleHistoryData historyData;

	public Transform PlateTransform
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed cached transform as null, so
			// the lookup is retried rather than returning a dead reference.
			if (plateTransform == null)
			{
				plateTransform = transform.Find("Plate");
			}
			return plateTransform;
		}
	}

	public Transform Info1Transform
	{
		get
		{
			if (info1Transform == null)
			{
				// Looked up under Plate, so the row prefab must contain Plate with Info1 and Info2
				// beneath it, or Find returns null and the later Find calls throw.
				info1Transform = PlateTransform.Find("Info1");
			}
			return info1Transform;
		}
	}

	public Transform Info2Transform
	{
		get
		{
			if (info2Transform == null)
			{
				info2Transform = PlateTransform.Find("Info2");
			}
			return info2Transform;
		}
	}

	public void Prepare(GuildBattleHistoryData historyData)
	{
		this.historyData = historyData;

		var titleLabel = transform.Find("Title/Label").GetComponent<UILabel>();
		titleLabel.text = this.historyData.Title;

		// Each side's result is read through its own accessor, so a single battle can show Win on
		// one block and Lose on the other.
		PrepareGuildInfo(Info1Transform, this.historyData.SelfGuild, this.historyData.GetSelfGuildResult());
		PrepareGuildInfo(Info2Transform, this.historyData.EnemyGuild, this.historyData.GetEnemyGuildResult());
	}

	private void PrepareGuildInfo(Transform infoTransform, GuildBattleHistoryGuildData guildData, GuildBattleHistoryResult result)
	{
		var icon = infoTransform.Find("icon");
		var unitId = guildData.UnitId;
		string iconFileName = UnitAssetPath.GetIcon(unitId);
		icon.GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(iconFileName);

		var rank = infoTransform.Find("Rank/Label");
		rank.GetComponent<UILabel>().text = string.Format("{0}", guildData.RankName);

		var rare = infoTransform.Find("Rate/Label");
		// The Rate label shows the Gr value as it stands; string.Format turns it into plain text.
		rare.GetComponent<UILabel>().text = string.Format("{0}", guildData.Gr);

		var gp = infoTransform.Find("GP/Label");
		gp.GetComponent<UILabel>().text = string.Format("{0}", guildData.Gp);

		var guildName = infoTransform.Find("GuildName/Label");
		guildName.GetComponent<UILabel>().text = guildData.GuildName;

		var judge = infoTransform.Find("Judge");
		// Draw uses the sprite named Even. Any other value leaves the Judge sprite as it was,
		// which matters because rows are reused from the pool.
		switch (result)
		{
			case GuildBattleHistoryResult.Win:
				judge.GetComponent<UISprite>().spriteName = "Win";
				break;

			case GuildBattleHistoryResult.Lose:
				judge.GetComponent<UISprite>().spriteName = "Lose";
				break;

			case GuildBattleHistoryResult.Draw:
				judge.GetComponent<UISprite>().spriteName = "Even";
				break;
		}
	}
}
