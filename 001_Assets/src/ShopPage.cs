/*
 * Builds the luna stone purchase screen. Show fetches purchase info, instantiates the shop panel
 * and calls Prepare. Prepare slides the panel in, resubmits any receipt saved from an earlier
 * failed verification, then asks the player's age bracket and enables only items whose price fits
 * the remaining monthly allowance. Each row's purchase button validates the item with the server,
 * buys it through PurchasePlugin and hands the receipt to VerifyAndGiveStone. A successful
 * verification calls Reload, which rebuilds the list using the stored bracket. A receipt whose
 * verification fails with any code but 402 stays in prefs under "receipt" for the next Prepare.
 */
using System.Collections.Generic;
using System.Text;
using API;
using UniLinq;
using UnityEngine;
using Promises;

public class ShopPage : Page
{
	/// <summary>
	/// Age bracket last chosen in ConfirmAgeLimit; Reload reuses it instead of asking the player
	/// again.
	/// </summary>
	public ShopPage.LimitType currentLimitType;

	/// <summary>
	/// Monthly spending caps, in the same units as stone prices and Account.AmountOfMonth, used by
	/// FilterList for the two younger brackets.
	/// </summary>
	private static readonly int UNDER16_LIMIT = 5000;

	private static readonly int UNDER20_LIMIT = 20000;

	private static readonly int OVER20_LIMIT = 2147483647;

	/// <summary>
	/// True when a receipt is stored under the "receipt" prefs key, which SaveReceiptToPlayerPrefs
	/// writes and DeleteReceiptFromPlayerPrefs clears; an empty stored string counts as none.
	/// </summary>
	private bool HasOldReceipt
	{
		get
		{
			string @string = Singleton<PrefsUtil>.Instance.GetString("receipt");
			return !string.IsNullOrEmpty(@string);
		}
	}

	/// <summary>
	/// The panel is created only after the purchase info request succeeds, so the stone list and
	/// monthly total read by Prepare are fresh; no failure handler is attached here.
	/// </summary>
	public static void Show()
	{
		Requester requester = new Requester();
		PurchaseInfoRequest purchaseInfoRequest = new PurchaseInfoRequest();
		purchaseInfoRequest.DeviceTypeId = (int)Account.Instance.Device;
		Promise<Response> promise = requester.Add(purchaseInfoRequest);
		promise.Done(delegate(Response res)
		{
			PurchaseInfoResponse purchaseInfoResponse = (PurchaseInfoResponse)res;
			SingletonMonoBehaviour<UserService>.Instance.PrepareLunaStones(purchaseInfoResponse.LunaStones);
			Account.Instance.AmountOfMonth = purchaseInfoResponse.AmountOfMonth;
			Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
			Transform transform = Page.PreparePrefab("Shop/Prefabs", "ShopPanel", Page.manager.L2Object, anchor, false);
			ShopPage component = transform.GetComponent<ShopPage>();
			component.Prepare();
		});
		requester.Start();
	}

	/// <summary>
	/// Runs in a fixed order: load the bundle, build the slide part and the list (buttons start
	/// disabled), slide in, then resume any old receipt. Always makes the age prompt appear whether
	/// that resume succeeds or fails, and only the age choice enables purchase buttons through
	/// FilterList.
	/// </summary>
	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		UseSubHeader("ルナストーン購入");
		UseBGM(PageBgm.MyPage);
		UseBackground("MyPage/Common");
		Page.manager.DisableAllButtons();
		PrepareAssetBundle().Done(delegate
		{
			this.PreparePart();
			this.Enable();
			this.PrepareList();
			this.Prepared();
			this.SlideInAll().Done(delegate
			{
				Page.manager.EnableAllButtons();
				this.ResumeFailedPurchase().Always(delegate
				{
					// If the younger-bracket confirmation is declined, the promise is rejected, so
					// FilterList never runs and every purchase button stays disabled.
					this.ConfirmAgeLimit().Done(delegate(ShopPage.LimitType limitType)
					{
						this.FilterList(limitType);
					});
					Page.manager.EnableAllButtons();
				});
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
			});
		});
	}

	/// <summary>
	/// Rows are cleared only after the slide-out finishes, so the list stays visible during the
	/// animation.
	/// </summary>
	public override void Teardown()
	{
		this.SlideOutAll().Done(delegate
		{
			this.Disable();
			this.TeardownList();
		});
	}

	/// <summary>
	/// Called after a successful verification: slides out, destroys the rows and refetches purchase
	/// info so prices, availability and AmountOfMonth reflect the purchase. It then rebuilds the
	/// list and reapplies currentLimitType without asking the age question again.
	/// </summary>
	public void Reload()
	{
		this.SlideOutAll().Done(delegate
		{
			this.TeardownList();
			Requester requester = new Requester();
			PurchaseInfoRequest purchaseInfoRequest = new PurchaseInfoRequest();
			purchaseInfoRequest.DeviceTypeId = (int)Account.Instance.Device;
			requester.Add(purchaseInfoRequest).Done(delegate(Response res)
			{
				PurchaseInfoResponse purchaseInfoResponse = (PurchaseInfoResponse)res;
				SingletonMonoBehaviour<UserService>.Instance.PrepareLunaStones(purchaseInfoResponse.LunaStones);
				Account.Instance.AmountOfMonth = purchaseInfoResponse.AmountOfMonth;
				this.PrepareList();
				this.SlideInAll().Done(delegate
				{
					this.FilterList(this.currentLimitType);
					Page.manager.EnableAllButtons();
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				});
			});
			requester.Start();
		});
	}

	/// <summary>
	/// Queues the path that AssetPath.GetItem returns for the luna stone item type, so it is
	/// fetched as part of PrepareAssetBundle.
	/// </summary>
	protected override void PrepareAssetBundleCore()
	{
		string item = AssetPath.GetItem(ItemType.LunaStone, -1, null);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item, 0, false);
	}

	/// <summary>
	/// The Shop child rests at the local origin and sits 1000 units along x when off screen;
	/// SlideInAll and SlideOutAll move it between these points.
	/// </summary>
	private void PreparePart()
	{
		GameObject gameObject = base.transform.Find("Shop").gameObject;
		Vector3 outPosition = base.transform.TransformPoint(new Vector3(1000f, 0f, 0f));
		Vector3 inPosition = base.transform.TransformPoint(new Vector3(0f, 0f, 0f));
		this.AddPart(gameObject, outPosition, inPosition);
	}

	/// <summary>
	/// Rows are created in SortOrder order, skipping stones outside their sale window.
	/// FilterListCore maps stones to grid children by index using the same order and filter, so the
	/// two must change together.
	/// </summary>
	private void PrepareList()
	{
		GameObject original = Resources.Load<GameObject>("Shop/Prefabs/ShopItem");
		Transform transform = base.transform.Find("Shop/Scroll View");
		Transform transform2 = transform.Find("Grid");
		IEnumerable<LunaStoneResponse> source = from lunastone in SingletonMonoBehaviour<UserService>.Instance.LunaStones
		orderby lunastone.SortOrder
		select lunastone;
		using (IEnumerator<LunaStoneResponse> enumerator = source.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LunaStoneResponse lunaStone = enumerator.Current;
				if (!this.LunaStoneTimeout(lunaStone))
				{
					GameObject gameObject = NGUITools.AddChild(transform2.gameObject, original);
					Transform transform3 = gameObject.transform;
					transform3.Find("Name").GetComponent<UILabel>().text = lunaStone.Name;
					string text = string.Format("￥{0}", StringExtensions.NumberWithDelimiter(lunaStone.Price));
					transform3.Find("Price").GetComponent<UILabel>().text = text;
					transform3.Find("Sale").gameObject.SetActive(lunaStone.Limited);
					
					// Stones without their own AssetPath show the default luna stone sprite; the
					// others load their icon lazily.
					if (string.IsNullOrEmpty(lunaStone.AssetPath))
					{
						transform3.Find("IconBG/Sprite").GetComponent<UI2DSprite>().sprite2D = Item.FindSprite(ItemType.LunaStone, 0, null);
					}
					else
					{
						LazyLoadUtility.LazyLoad(transform3.Find("IconBG/Sprite").GetComponent<UI2DSprite>(), lunaStone.AssetPath);
					}
					transform3.Find("Label").gameObject.SetActive(true);
					transform3.Find("Label").GetComponent<UILabel>().text = lunaStone.Description;
					string identifier = lunaStone.Identifier;
					int lunaStoneId = lunaStone.Id;
					UIButton component = transform3.Find("OK").GetComponent<UIButton>();
					// The server first validates the stone; on a false Result nothing further
					// happens. On success an invisible overlay blocks input, and a payload is
					// derived by EncodeHMACSHA256 from "secret&hashedId" and the product
					// identifier. PurchasePlugin then runs the store purchase with that payload.
					EventDelegate eventDelegate = new EventDelegate(delegate
					{
						Requester requester = new Requester();
						PurchaseValidateRequest purchaseValidateRequest = new PurchaseValidateRequest();
						purchaseValidateRequest.Id = lunaStoneId;
						purchaseValidateRequest.Identifier = identifier;
						purchaseValidateRequest.DeviceTypeId = (int)Account.Instance.Device;
						requester.Add(purchaseValidateRequest).Done(delegate(Response res)
						{
							PurchaseValidateResponse purchaseValidateResponse = (PurchaseValidateResponse)res;
							if (purchaseValidateResponse.Result)
							{
								InvisibleOverlay.Instance.Show(4);
								string id = Account.Instance.HashedId;
								string secret = Account.Instance.Secret;
								string value = string.Format("{0}&{1}", secret, id);
								string payload = Singleton<ConvertUtil>.Instance.EncodeHMACSHA256(value, identifier);
								PurchasePlugin app = GameObject.Find("App").GetComponent<PurchasePlugin>();
								
								app.Purchase(identifier, payload).Done(delegate(string receipt)
								{
									// The raw receipt goes to the two reporting services. Only
									// afterwards is it converted to URL-safe Base64 for
									// verification, and that encoded form is what gets saved for
									// retries.
									API.LunaStoneResponse purchasedLunaStone = SingletonMonoBehaviour<UserService>.Instance.LunaStones.Find((API.LunaStoneResponse it) => it.Id == lunaStoneId);
									SingletonMonoBehaviour<FoxService>.Instance.SendPurchase(purchasedLunaStone, payload, receipt);
									SingletonMonoBehaviour<MATService>.Instance.Purchase(purchasedLunaStone, payload, receipt);
									receipt = Singleton<ConvertUtil>.Instance.EncodeUrlSafeBase64(receipt);
									SingletonMonoBehaviour<MATService>.Instance.UniquePaidUsersPerDay();
									this.VerifyAndGiveStone(receipt);
								}).Fail(delegate(string errorCode)
								{
									// Plugin error codes arrive as strings and are parsed into
									// PurchasePlugin.ErrorCode values; HandleErrorCode hides the
									// overlay after its message.
									this.HandleErrorCode(int.Parse(errorCode));
								});
							}
						});
						requester.Start();
					});
					
					component.onClick.Add(eventDelegate);
					// Every button starts disabled; FilterList enables the ones the chosen bracket
					// allows.
					component.isEnabled = false;
				}
			}
		}
		// The footer is added after the stone rows, so it is the last grid child and does not
		// shift the index mapping in FilterListCore.
		GameObject original2 = Resources.Load<GameObject>("Shop/Prefabs/ShopFooterButton");
		GameObject gameObject2 = NGUITools.AddChild(transform2.gameObject, original2);
		BoxCollider component2 = gameObject2.GetComponent<BoxCollider>();
		component2.enabled = false;
		component2.enabled = true;
		this.PrepareFooterButtons(gameObject2.transform);
		transform2.GetComponent<UIGrid>().Reposition();
		transform.GetComponent<UIScrollView>().ResetPosition();
	}
    
	/// <summary>
	/// Destroys every grid child, footer included. Unity's Destroy takes effect at the end of the
	/// frame, so childCount does not shrink during the loop.
	/// </summary>
	private void TeardownList()
	{
		Transform transform = base.transform.Find("Shop/Scroll View/Grid");
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			UnityEngine.GameObject.Destroy(child.gameObject);
		}
	}

	private void PrepareFooterButtons(Transform buttonsTransform)
	{
		Transform transform = buttonsTransform.Find("NumberOfPieces");
		UIButton component = transform.GetComponent<UIButton>();
		EventDelegate eventDelegate = new EventDelegate(delegate
		{
			string title = "ルナストーン未使用残高内訳";
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("あなたが現在、所持しているルナストーンの内訳です。");
			stringBuilder.Append("\n\n");
			stringBuilder.Append(string.Format("・購入したルナストーンの数： {0}", StringExtensions.NumberWithDelimiter(SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.PayCount)));
			stringBuilder.Append("\n");
			stringBuilder.Append(string.Format("・無料配布されたルナストーンの数： {0}", StringExtensions.NumberWithDelimiter(SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.FreeCount)));
			stringBuilder.Append("\n\n");
			stringBuilder.Append("※ ルナストーンは購入したものから優先的に消費されます。");
			Popup.Instance.Message(stringBuilder.ToString(), title);
		});
		// Clearing before adding keeps a single handler on the button.
		component.onClick.Clear();
		component.onClick.Add(eventDelegate);
		Transform byelawTransform = buttonsTransform.Find("Byelaw");
		UIButton byelawButton = byelawTransform.GetComponent<UIButton>();
		EventDelegate byelawDelegate = new EventDelegate(delegate
		{
			Application.OpenURL(Setting.Instance.HelpOtherURL);
		});
		byelawButton.onClick.Clear();
		byelawButton.onClick.Add(byelawDelegate);
	}

	/// <summary>
	/// Computes how much the player may still spend this month. Example: UNDER16 with AmountOfMonth
	/// 3200 gives max(5000 − 3200, 0) = 1800, so a 1200 stone is enabled and a 3000 one is not.
	/// With AmountOfMonth 6000 the result clamps to 0, and only stones priced 0 or less stay
	/// enabled. OVER20 passes int.MaxValue, so every price passes.
	/// </summary>
	private void FilterList(ShopPage.LimitType limitType)
	{
		int amountOfMonth = Account.Instance.AmountOfMonth;
		int restPrice = 0;
		switch (limitType)
		{
		case ShopPage.LimitType.UNDER16:
			restPrice = Mathf.Max(ShopPage.UNDER16_LIMIT - amountOfMonth, 0);
			this.FilterListCore(restPrice);
			break;
		case ShopPage.LimitType.UNDER20:
			restPrice = Mathf.Max(ShopPage.UNDER20_LIMIT - amountOfMonth, 0);
			this.FilterListCore(restPrice);
			break;
		case ShopPage.LimitType.OVER20:
			this.FilterListCore(2147483647);
			break;
		}
	}

	/// <summary>
	/// Walks the stones with the same ordering and sale-window filter as PrepareList, so the n-th
	/// shown stone matches grid child n; the footer is last and is never reached.
	/// </summary>
	private void FilterListCore(int restPrice)
	{
		Transform transform = base.transform.Find("Shop/Scroll View/Grid");
		IEnumerable<LunaStoneResponse> source = from lunastone in SingletonMonoBehaviour<UserService>.Instance.LunaStones
		orderby lunastone.SortOrder
		select lunastone;
		int num = 0;
		using (IEnumerator<LunaStoneResponse> enumerator = source.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				LunaStoneResponse lunaStone = enumerator.Current;
				if (!this.LunaStoneTimeout(lunaStone))
				{
					Transform child = transform.GetChild(num++);
					UIButton component = child.Find("OK").GetComponent<UIButton>();
					component.isEnabled = (lunaStone.Price <= restPrice);
				}
			}
		}
	}

	/// <summary>
	/// Opens the age popup and resolves with the bracket the player picks. OVER20 resolves at once;
	/// the younger brackets first need the confirmation in YoungConfirm. currentLimitType is set on
	/// the tap, before that confirmation.
	/// </summary>
	private Promise<ShopPage.LimitType> ConfirmAgeLimit()
	{
		Deferred<ShopPage.LimitType> deferred = new Deferred<ShopPage.LimitType>();
		ConfirmAgeLimitPopup.Instance.Open();
		ConfirmAgeLimitPopup.Instance.PrepareUnder16Button().Done(delegate
		{
			this.currentLimitType = ShopPage.LimitType.UNDER16;
			this.YoungConfirm(deferred, ShopPage.LimitType.UNDER16);
		});
		ConfirmAgeLimitPopup.Instance.PrepareUnder20Button().Done(delegate
		{
			this.currentLimitType = ShopPage.LimitType.UNDER20;
			this.YoungConfirm(deferred, ShopPage.LimitType.UNDER20);
		});
		ConfirmAgeLimitPopup.Instance.PrepareOver20Button().Done(delegate
		{
			this.currentLimitType = ShopPage.LimitType.OVER20;
			deferred.Resolve(ShopPage.LimitType.OVER20);
		});
		return deferred.Promise();
	}

	/// <summary>
	/// Confirming resolves with the given bracket. Declining shows a follow-up message, sends the
	/// manager home and rejects, so the caller never filters the list.
	/// </summary>
	private void YoungConfirm(Deferred<ShopPage.LimitType> deferred, ShopPage.LimitType limitType)
	{
		string title = "未成年購入確認";
		string message = "必ず大人のひとの\nおゆるしをもらってください。\nおゆるしはもらいましたか？";
		Popup.Instance.Confirm(message, title).Done(delegate
		{
			deferred.Resolve(limitType);
		}).Fail(delegate
		{
			string message2 = "必ず大人のひとのおゆるしをもらってから購入してください。";
			Popup.Instance.Message(message2, title).Done(delegate
			{
				Page.manager.OnHomeTap();
				deferred.Reject();
			});
		});
	}

	/// <summary>
	/// With no saved receipt this returns an already resolved promise. Otherwise it resubmits the
	/// saved receipt and deletes it on success; on failure VerifyAndGiveStone decides whether it is
	/// kept.
	/// </summary>
	private Promise ResumeFailedPurchase()
	{
		if (!this.HasOldReceipt)
		{
			return new Deferred().Resolve();
		}
		string @string = Singleton<PrefsUtil>.Instance.GetString("receipt");
		return this.VerifyAndGiveStone(@string).Done(delegate
		{
			this.DeleteReceiptFromPlayerPrefs();
		});
	}

	/// <summary>
	/// On success this updates AmountOfMonth, the wallet and the login bonus item, and shows the
	/// count bought and the new total. It resolves and calls Reload once that message closes. On
	/// failure, code 402 discards the stored receipt, and any other code saves this receipt for a
	/// later retry. Both paths hide the overlay through Always.
	/// </summary>
	private Promise VerifyAndGiveStone(string receipt)
	{
		Deferred deferred = new Deferred();
		PurchaseRequest purchaseRequest = new PurchaseRequest();
		purchaseRequest.Receipt = receipt;
		purchaseRequest.DeviceTypeId = (int)Account.Instance.Device;
		Requester requester = new Requester();
		requester.Add(purchaseRequest).Done(delegate(Response res)
		{
			PurchaseResponse purchaseResponse = (PurchaseResponse)res;
			Account.Instance.AmountOfMonth = purchaseResponse.AmountOfMonth;
			SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(purchaseResponse.Wallet);
			SingletonMonoBehaviour<UserService>.Instance.UpdateBuyablePurchaseLoginBonusItem(purchaseResponse.BuyableLoginBonusItem);
			string title = "購入完了";
			string format = "ルナストーン {0} 個を購入して、\n所持数が {1} 個になりました。";
			string arg = StringExtensions.NumberWithDelimiter(purchaseResponse.Count);
			string arg2 = StringExtensions.NumberWithDelimiter(SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count);
			string message = string.Format(format, arg, arg2);
			Popup.Instance.Message(message, title).Done(delegate
			{
				deferred.Resolve();
				this.Reload();
			});
		}).Fail(delegate(Response res)
		{
			ErrorResponse errorResponse = (ErrorResponse)res;
			if (errorResponse.Code == 402)
			{
				this.DeleteReceiptFromPlayerPrefs();
			}
			else
			{
				this.SaveReceiptToPlayerPrefs(receipt);
			}
			deferred.Reject();
		});
		requester.Start();
		deferred.Always(delegate
		{
			InvisibleOverlay.Instance.Hide();
		});
		return deferred.Promise();
	}

	/// <summary>
	/// A code outside the switch shows the default title with an empty message. The purchase
	/// overlay is hidden only after the popup closes.
	/// </summary>
	private void HandleErrorCode(int errorCode)
	{
		PurchasePlugin.ErrorCode errorCode2 = (PurchasePlugin.ErrorCode)errorCode;
		string title = "購入失敗";
		string message = string.Empty;
		switch (errorCode2)
		{
		case PurchasePlugin.ErrorCode.Unexpected:
			message = "予期しない問題で購入に失敗しました。\n課金は行われておりません。";
			break;
		case PurchasePlugin.ErrorCode.FuncLimit:
			message = "購入が制限されています。設定をご確認ください。";
			break;
		case PurchasePlugin.ErrorCode.NoProduct:
			message = "指定された商品が見つかりませんでした。";
			break;
		case PurchasePlugin.ErrorCode.InvalidProduct:
			message = "問題のある商品が指定されました。";
			break;
		case PurchasePlugin.ErrorCode.NoReceipt:
			message = "レシートが見つかりませんでした。\n恐れ入りますがサポートまでご連絡ください。";
			break;
		case PurchasePlugin.ErrorCode.Cancel:
			title = "購入キャンセル";
			message = "購入はキャンセルされました。";
			break;
		case PurchasePlugin.ErrorCode.Transaction:
			message = "購入に問題があるようです。\n恐れ入りますが設定をご確認ください。";
			break;
		}
		Popup.Instance.Message(message, title).Done(delegate
		{
			InvisibleOverlay.Instance.Hide();
		});
	}

	private void SaveReceiptToPlayerPrefs(string receipt)
	{
		Singleton<PrefsUtil>.Instance.Set("receipt", receipt);
		Singleton<PrefsUtil>.Instance.Save();
	}

	private void DeleteReceiptFromPlayerPrefs()
	{
		Singleton<PrefsUtil>.Instance.Delete("receipt");
		Singleton<PrefsUtil>.Instance.Save();
	}

	/// <summary>
	/// True when the stone is outside its sale window; a time equal to BeginAt or EndAt still
	/// counts as on sale.
	/// </summary>
	private bool LunaStoneTimeout(LunaStoneResponse lunaStone)
	{
		return TimeTools.NowServerTime < TimeTools.TimeAt(lunaStone.BeginAt) || TimeTools.TimeAt(lunaStone.EndAt) < TimeTools.NowServerTime;
	}

	public enum LimitType
	{
		UNDER16,
		UNDER20,
		OVER20
	}
}
