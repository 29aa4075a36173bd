/*
 * Popup for one Fukubukuro selected by id. Open(int) must set Fukubukuro before the base Open,
 * because PrepareOnce reads it. PrepareOnce queues the background, icons and BGM for fetching.
 * After the fetch it saves the current BGM, switches to this Fukubukuro's music and draws the
 * rows. Closing restores the saved BGM and destroys the popup object.
 */
using GameKit;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class FukubukuroPopup : PopupComponent {
	[SerializeField]
	protected UI2DSprite backgroundSprite;
	[SerializeField]
	protected List<FukubukuroItemRow> fukubukuroItemRows;

	private Fukubukuro Fukubukuro{ get; set; }

	private string parentPageBgm { get; set; }

	public void Open(int fukubukuroId)
	{
		Fukubukuro = UserService.Instance.FukubukuroMap[fukubukuroId];
		Open();
	}

	protected override void PrepareOnce()
	{
		base.PrepareOnce();

		ResourceService.Instance.WillFetch(Fukubukuro.BackgroundAssetPath);
		Fukubukuro.ItemsMap.Values.ForEach(item => {
			ResourceService.Instance.WillFetch(item.IconAssetPath);
		});
		ResourceService.Instance.WillFetch(AssetPath.GetBgm(Fukubukuro.Bgm));

		ResourceService.Instance.FetchAsObservable().Subscribe(_ => {

			parentPageBgm = AudioService.Instance.CurrentBGM.name; //この行はPreparePart()の上側になければならない。
			Page.PrepareBGM(Fukubukuro.Bgm);

			PreparePart();
		});
		OnCloseAsObservable().Subscribe(_ => {
			// If the popup closes before the fetch completes, no BGM was saved and the restore is
			// skipped.
			if(parentPageBgm != null){
				Page.PrepareBGM(parentPageBgm);
			}

			NGUITools.Destroy(gameObject);
		});
	}

	private void PreparePart()
	{
		backgroundSprite.sprite2D 			= ResourceService.Instance.LoadSprite(Fukubukuro.BackgroundAssetPath);
		UpdateRows ();
	}

	public void UpdateRows(){
		// Rows are matched by position in ItemsMap.Values, so the serialized row list needs at
		// least as many entries as there are items.
		Fukubukuro.ItemsMap.Values.ForEachWithIndex((item, i) => {
				fukubukuroItemRows[i].Prepare(this, item);
			});
	}


	public void OnClickDetail()
	{
		var popup = PreparePopupPrefab<FukubukuroDetailPopup>("Fukubukuro", "FukubukuroDetailPopUp");
		popup.Open(Fukubukuro);
	}

	public void OnClose(){
		Close();
	}
}
