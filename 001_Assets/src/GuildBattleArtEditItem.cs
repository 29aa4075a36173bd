using System.Linq;
using UnityEngine;

/// <summary>
/// 防衛・反撃アートの1枠. 設定されたアート（ユニット、Lv、HP/攻撃、持ち主）か空き枠を表示する.
/// </summary>
public class GuildBattleArtEditItem : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite iconSprite;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UILabel awakeLabel;

	[SerializeField]
	private UILabel hpLabel;

	[SerializeField]
	private UILabel attackLabel;

	[SerializeField]
	private UILabel ownerLabel;

	[SerializeField]
	private UILabel areaNameLabel;

	[SerializeField]
	private GameObject statusObject;

	public GuildBattleArt Art { get; private set; }

	public int BaseIndex { get; private set; }

	/// <summary>
	/// baseIndexは防衛拠点の番号（反撃アートは0）.
	/// </summary>
	public void Prepare(GuildBattleArt art, int baseIndex)
	{
		Art = art;
		BaseIndex = baseIndex;

		string areaName = baseIndex > 0 ? GuildAreaName.AreaIndexToString(baseIndex) : string.Empty;
		areaNameLabel.gameObject.SetActive(!string.IsNullOrEmpty(areaName));
		areaNameLabel.text = areaName;

		if (art == null)
		{
			iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(Unit.EmptyIconPath);
			nameLabel.text = "未設定";
			statusObject.SetActive(false);
			return;
		}

		Unit unit;
		if (!SingletonMonoBehaviour<UserService>.Instance.ArtUnitMap.TryGetValue(art.UnitId, out unit))
		{
			unit = Hero.Create(art.UserUnit);
		}

		iconSprite.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(unit.IconPath);
		nameLabel.text = unit.Name;
		statusObject.SetActive(true);
		levelLabel.text = string.Format("Lv{0}", art.Level);
		Unit.SetAwakeLabel(unit, awakeLabel);
		hpLabel.text = art.Hp.ToString();
		attackLabel.text = art.Atk.ToString();

		var guild = SingletonMonoBehaviour<UserService>.Instance.Guild;
		var owner = guild != null && guild.Members != null ? guild.Members.FirstOrDefault(member => member.UserId == art.UserId) : null;
		ownerLabel.text = owner != null ? owner.Name : string.Empty;
	}
}
