/*
 * Draws one purchasable item of a Fukubukuro popup and runs its purchase flow. A click asks for
 * confirmation and checks the wallet. It then sends ExecuteFukubukuroRequest; on success it
 * updates the wallet and item state and asks the owning popup to redraw its rows.
 */
using System;
using UnityEngine;

public class FukubukuroItemRow : MonoBehaviour {
	[SerializeField]
	protected UI2DSprite itemIconSprite;
	[SerializeField]
	protected UILabel titleLabel;
	[SerializeField]
	protected UIButton purchaseButton;
	[SerializeField]
	protected UILabel purchaseButtonLabel;

	private FukubukuroItem FukubukuroItem{ get; set; }
	private FukubukuroPopup PopupPage{ get; set; }

	/// <summary>
	/// Runs again on every UpdateRows, so SetOnClick is called again on the same button each time.
	/// </summary>
	public void Prepare(FukubukuroPopup _popup, FukubukuroItem _fukubukuroItem){
		FukubukuroItem = _fukubukuroItem;
		PopupPage      = _popup;

		gameObject.SetActive(true);
		itemIconSprite.sprite2D = ResourceService.Instance.LoadSprite(FukubukuroItem.IconAssetPath);
		titleLabel.text 		= FukubukuroItem.Name;

		purchaseButton.SetEnabled(FukubukuroItem.Buyable);
		purchaseButtonLabel.text = FukubukuroItem.Label;

		purchaseButton.SetOnClick(() => {
			// The message shows the wallet count at click time.
			string message =string.Format("{0}を\n{1}します。\n\nよろしいですか？\n(現在の所持個数{2}個)[-]",
				FukubukuroItem.Name,FukubukuroItem.Label,UserService.Instance.Player.Wallet.Count);
			Popup.Instance.Confirm (message)
				.Done (() => {
					// The cost is checked only after confirmation: a cost of 30 with 25 in the
					// wallet opens the shop popup instead of sending a request.
					if(FukubukuroItem.Cost > UserService.Instance.Player.Wallet.Count) {
						SelectPopup.ShopPopup("ルナストーンが不足しています",PopupPage);
						return;
					}

					ExecuteFukubukuro();
				});
		});
	}

	//福袋購入
	private void ExecuteFukubukuro(){
		var requester = new API.Requester ();
		var request = new API.ExecuteFukubukuroRequest ();
		request.FukubukuroId = FukubukuroItem.FukubukuroId;
		request.FukubukuroItemId = FukubukuroItem.Id;

		requester.Add (request)
			.Done (res => {
				Popup.Instance.Message("購入が完了しました。\nアイテムはプレゼントボックスに送られました。")
				.Done (() => {
						// The response is applied only after the completion message is dismissed.
						var response = (API.ExecuteFukubukuroResponse)res;
						UserService.Instance.UpdateFromResponse(response.Wallet);

						var userFukubukuro = UserService.Instance.FukubukuroMap[FukubukuroItem.FukubukuroId];

						foreach(var fukubukuroItemResponse in response.FukubukuroItems){
							userFukubukuro.ItemsMap[fukubukuroItemResponse.Id].UpdateFromResponse(fukubukuroItemResponse);
							PopupPage.UpdateRows();
						}
					});
				})
			.Fail (res => {
					var response = (API.ErrorResponse)res;
					// Error code 1001 routes the server message to the shop popup; any other code
					// just shows the message.
					if(response.Code == 1001){
						SelectPopup.ShopPopup(response.Message,PopupPage);
					}else{
						Popup.Instance.Message(response.Message);
					}
				});

		requester.Start();
	}

}
