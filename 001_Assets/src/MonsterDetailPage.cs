using UnityEngine;

/// <summary>
/// モンスター図鑑の詳細ページ(名前・イラスト・属性・能力)
/// マスターがなければサーバーから取り寄せる
/// </summary>
public class MonsterDetailPage : Page
{
	private int masterId;
	private API.UnitMasterDataResponse master;

	public void PrepareAlbum(int monsterMasterId)
	{
		masterId = monsterMasterId;
		UseSubHeader("モンスター図鑑");
		UseBackground("MyPage/Common");
		HideFooter();

		var request = new API.FetchAlbumDetailRequest();
		request.ContentType = (int)Album.ContentType.Monster;
		request.MasterId = monsterMasterId;
		API.Requester.StartWith(request).Done(res =>
		{
			master = ((API.FetchAlbumDetailResponse)res).UnitMasterData;
			Prepare();
		});
	}

	public override void Prepare()
	{
		PreparePart();
		Prepared();
		PrepareAssetBundle().Done(() =>
		{
			Enable();
			PrepareDetail();
			SlideInAll();
		});
	}

	public override void Teardown()
	{
		SlideOutAll().Done(() =>
		{
			Disable();
		});
	}

	protected override void PrepareAssetBundleCore()
	{
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(Unit.GetIllustAssetBundlePath(UnitType.Monster, masterId));
	}

	private void PreparePart()
	{
		var tween = transform.Find("Tween").gameObject;
		AddPart(tween,
			transform.TransformPoint(new Vector3(1000f, 0f, 0f)),
			transform.TransformPoint(Vector3.zero));
	}

	private void PrepareDetail()
	{
		var detail = transform.Find("Tween/Detail");
		detail.Find("Illust").GetComponent<UI2DSprite>().sprite2D =
			SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(Unit.GetIllustAssetBundlePath(UnitType.Monster, masterId));
		detail.Find("Name").GetComponent<UILabel>().text = master != null ? master.Name : string.Empty;
		detail.Find("Number").GetComponent<UILabel>().text = master != null ? string.Format("No.{0:D3}", master.AlbumIndex) : string.Empty;
		if (master == null)
		{
			return;
		}
		detail.Find("Attribute").GetComponent<UISprite>().spriteName = Unit.Attribute.Find(master.AttributeId).SpriteName;
		detail.Find("Status/HPNumber").GetComponent<UILabel>().text = master.MaxHp.ToString();
		detail.Find("Status/AttackNumber").GetComponent<UILabel>().text = master.MaxAtk.ToString();
		detail.Find("Status/SpeedNumber").GetComponent<UILabel>().text = master.Speed.ToString();
	}
}
