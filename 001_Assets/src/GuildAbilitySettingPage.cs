using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// ギルド対抗戦で使うギルドアビリティを1つ選んで装備する.
/// </summary>
public class GuildAbilitySettingPage : Page
{
	private List<GuildAbility> abilities = new List<GuildAbility>();
	private readonly List<GameObject> itemObjects = new List<GameObject>();
	private int equippedAbilityId;

	private UIScrollView scrollView;
	private UIGrid grid;

	public void Prepare(List<GuildAbility> abilities)
	{
		this.abilities = abilities;
		var equipped = abilities.Find(ability => ability.Equipment);
		equippedAbilityId = equipped != null ? equipped.Id : 0;
		Prepare();
	}

	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		UseBGM(PageBgm.GuildBgm);
		UseGuildHeader(false, SingletonMonoBehaviour<UserService>.Instance.Guild);
		UseBackground("Mypage/GuildCategoryBG_1");
		UseSubFooter();
		UseGuildSubHeader("アビリティ設定");
		PrepareAssetBundle().Done(delegate
		{
			PrepareCache();
			PreparePart();
			PrepareList();
			Prepared();
			Enable();
			SlideInAll().Done(delegate
			{
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
			});
		});
	}

	public override void Teardown()
	{
		SlideOutAll().Done(delegate
		{
			TeardownList();
			Disable();
		});
	}

	protected override void PrepareAssetBundleCore()
	{
		foreach (var ability in abilities)
		{
			Item.WillFetchAssetBundle(ItemType.GuildBattleAbilityItem, ability.Id, null);
		}
	}

	private void PrepareCache()
	{
		scrollView = transform.Find("GuildAbilitySetting/Scroll View").GetComponent<UIScrollView>();
		grid = scrollView.transform.Find("grid").GetComponent<UIGrid>();
	}

	private void PreparePart()
	{
		GameObject part = transform.Find("GuildAbilitySetting").gameObject;
		AddPart(part, transform.TransformPoint(new Vector3(1000f, 0f, 0f)), transform.TransformPoint(Vector3.zero));
	}

	private void PrepareList()
	{
		TeardownList();
		var prefab = Resources.Load<GameObject>("Realm/Prefabs/GuildAbilitySettingItem");
		foreach (var ability in abilities)
		{
			var itemObject = NGUITools.AddChild(grid.gameObject, prefab);
			itemObject.name = ability.Id.ToString();
			var itemTransform = itemObject.transform;
			itemTransform.FindComponent<UI2DSprite>("Icon").sprite2D = ability.IconSprite;
			itemTransform.FindComponent<UILabel>("Name").text = ability.NameLevel;
			itemTransform.FindComponent<UILabel>("Description").text = ability.Description;
			itemTransform.FindComponent<UILabel>("Time").text = ability.EffectTimeToString;
			itemTransform.FindComponent<UILabel>("Gauge").text = ability.AbilityGaugeToString;

			var target = ability;
			itemTransform.FindComponent<UIButton>("Button").SetOnClick(() => OnAbilityTap(target));
			itemObjects.Add(itemObject);
		}
		UpdateEquipped();
		grid.Reposition();
		scrollView.ResetPosition();
	}

	private void TeardownList()
	{
		foreach (var itemObject in itemObjects)
		{
			if (itemObject != null)
			{
				Destroy(itemObject);
			}
		}
		itemObjects.Clear();
	}

	private void UpdateEquipped()
	{
		for (int i = 0; i < abilities.Count; i++)
		{
			bool isEquipped = abilities[i].Id == equippedAbilityId;
			itemObjects[i].transform.Find("Equipped").gameObject.SetActive(isEquipped);
		}
	}

	private void OnAbilityTap(GuildAbility ability)
	{
		if (ability.Id == equippedAbilityId)
		{
			return;
		}

		Popup.Instance.Confirm(string.Format("{0}を装備しますか？", ability.NameLevel)).Done(() =>
		{
			var request = new API.SaveGuildBattleAbilityRequest();
			request.Id = ability.Id;
			API.Requester.StartWith(request).Done(_ =>
			{
				equippedAbilityId = ability.Id;
				UpdateEquipped();
				Popup.Instance.Message(string.Format("{0}を装備しました。", ability.Name));
			});
		});
	}
}
