/*
 * Drives one gacha call button on the call category page. Prepare(Gacha) stores the gacha, shows
 * the object, fills the popup, the remaining-time label and the button text, and then marks the
 * button ready. Update ticks once per second while a free-release countdown runs and refreshes the
 * labels until the countdown text is gone. A click goes to the ticket page for ticket-linked
 * gachas, or opens a confirmation popup whose confirm sends the execute request and, on success,
 * updates user data and switches to the gacha flow. The page's IsExecuting flag blocks overlapping
 * confirmations.
 */
using UnityEngine;

public class CallCategoryItemButton : MonoBehaviour
{
    private enum Location
    {
        Left,
        Right,
        Center
    }
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private GameObject popupGo;
    [SerializeField]
    private UILabel popupLabel;
    /// <summary>
    /// Position of this button in its group; Left is the only value the code tests, and only there
    /// do the single point call and the daily free call apply.
    /// </summary>
    [SerializeField]
    private CallCategoryItemButton.Location location;
    private Gacha gacha;
    private float intervalTime;
    /// <summary>
    /// Set at the end of Prepare; Update does nothing before then, since gacha is still unset.
    /// </summary>
    private bool isPrepared;
    /// <summary>
    /// Starts true so the first one-second tick runs; PrepareCountLabel then sets it from whether
    /// rest text exists.
    /// </summary>
    private bool isTimerActive = true;

    private bool IsFreeGacha
    {
        // True only when the user's badge allows a free call and this is the left point-single
        // button.
        get
        {
			return SingletonMonoBehaviour<UserService>.Instance.Badge.CanGachaFree && this.IsPointSingleGacha;
        }
    }

    private bool IsPointSingleGacha
    {
        get
        {
            return this.gacha.IsFree && this.location == CallCategoryItemButton.Location.Left;
        }
    }

    private int ExecuteCount
    {
        get
        {
			// Defaults to the max try count; free, free-released or left point-single buttons use
			// DropNum instead. Example: max try 10 and DropNum 1 on a free-released gacha gives 1.
			int num = this.gacha.ComputeMaxTryCount();
            if (this.IsFreeGacha || this.gacha.FreeReleased || this.IsPointSingleGacha)
            {
				num = this.gacha.DropNum;
            }
            return num;
        }
    }

    private CallCategoryPage CurrentPage
    {
        // Null whenever the current page is not a CallCategoryPage, which makes every click
        // handler return early.
        get
        {
            if (Page.current is CallCategoryPage)
            {
                return (CallCategoryPage)Page.current;
            }
            return null;
        }
    }
	
	public void Prepare(Gacha _gacha)
	{
		this.gacha = _gacha;
		base.gameObject.SetActive(true);
		this.Prepare();
	}
	/// <summary>
	/// Popup, count label and button text are filled before the click is wired and isPrepared is
	/// set, so Update only runs on a filled button.
	/// </summary>
	private void Prepare()
	{
		this.PreparePopup();
		this.PrepareCountLabel();
		this.PrepareButtonLabel();
		this.PrepareButtonEvent();
		this.isPrepared = true;
	}
	private void Update()
	{
		if (!this.isPrepared)
		{
			return;
		}
		if (this.gacha.IsFreeRelease && this.isTimerActive)
		{
			this.intervalTime += RealTime.deltaTime;
			// Refreshes the rest text after each full second of real time. When PrepareCountLabel
			// clears isTimerActive, the countdown has ended, so the popup, button text and
			// carousel badge are refreshed once and ticking stops.
			if (this.intervalTime >= 1f)
			{
				this.PrepareCountLabel();
				this.intervalTime = 0f;
				if (!this.isTimerActive)
				{
					this.PreparePopup();
					this.PrepareButtonLabel();
					if (this.CurrentPage != null)
					{
						this.CurrentPage.UpdateCarouselBadge(this.gacha.Interface);
					}
				}
			}
		}
	}
	private void PreparePopup()
	{
		// Hidden while a free release is still counting down, or when there is no popup text.
		if ((this.gacha.IsFreeRelease && !this.gacha.FreeReleased) || string.IsNullOrEmpty(this.gacha.ButtonPopup))
		{
			this.popupGo.SetActive(false);
			return;
		}
		this.popupGo.SetActive(true);
		this.popupLabel.text = this.gacha.ButtonPopup;
	}
	private void PrepareCountLabel()
	{
		string freeReleaseRestText = this.gacha.FreeReleaseRestText;
		// Shown only for a free-release gacha with rest text; hiding it also stops Update's timer.
		if (!string.IsNullOrEmpty(freeReleaseRestText) && this.gacha.IsFreeRelease)
		{
			this.countLabel.gameObject.SetActive(true);
			this.countLabel.text = freeReleaseRestText;
			this.isTimerActive = true;
		}
		else
		{
			this.countLabel.gameObject.SetActive(false);
			this.isTimerActive = false;
		}
	}
	private void PrepareButtonLabel()
	{
		User player = SingletonMonoBehaviour<UserService>.Instance.Player;
		this.button.gameObject.SetActive(true);
		int num = gacha.ComputeMaxTryCount();
		bool flag = false;
		bool is_enabled = true;
		string text = string.Empty;
		string text2 = string.Empty;
		// Ticket-linked gachas show only a title, and flag later hides the price label.
		if (this.gacha.PayType == GachaPayType.TicketLink)
		{
			text2 = "チケットコールへ";
			flag = true;
		}
		else if (this.gacha.IsFree)
		{
			// The left button of a single point gacha calls once; any other point button calls the
			// max try count but at least 2. Example: max try 1 on the right button gives 2, titled
			// as a 2-run call.
			int num2 = (!gacha.IsSingle || this.location != CallCategoryItemButton.Location.Left) ? Mathf.Max(num, 2) : 1;
			text2 = string.Format("{0}コール", (num2 != 1) ? string.Format("{0}連", num2) : string.Empty);
			if (this.IsFreeGacha && this.location == CallCategoryItemButton.Location.Left)
			{
				text = "1日1回無料でコール";
			}
			else
			{
				// Cost is the unit cost times the call count, and the button is disabled when free
				// gacha points fall short. Example: cost 100 for 10 calls needs 1000 points.
				int num3 = this.gacha.Cost * num2;
				text = string.Format("{0}コールPtで{1}コール", num3.NumberWithDelimiter(), (num2 != 1) ? num2.ToString() : string.Empty);
				is_enabled = (player.FreeGachaPoint >= num3);
			}
		}
		else if (!this.gacha.HasCost || this.gacha.FreeReleased)
		{
			text2 = string.Format("無料で{0}コール", (this.gacha.DropNum != 1) ? string.Format("{0}連", this.gacha.DropNum) : string.Empty);
			flag = true;
		}
		else
		{
			text2 = string.Format("{0}コール", (this.gacha.DropNum != 1) ? string.Format("{0}連", this.gacha.DropNum) : string.Empty);
			text = string.Format("{0}個で{1}コール", this.gacha.Cost, (this.gacha.DropNum != 1) ? this.gacha.DropNum.ToString() : string.Empty);
		}
		this.titleLabel.text = text2;
		this.label.text = text;
		this.button.SetEnabled(is_enabled);
		if (flag)
		{
			// Title-only buttons move the title to vertical zero because the price label beneath
			// it is hidden.
			Transform transform = this.titleLabel.transform;
			transform.localPosition = new Vector3(transform.localPosition.x, 0f, transform.localPosition.z);
			this.label.gameObject.SetActive(false);
		}
	}
	private void PrepareButtonEvent()
	{
		this.button.SetOnClick(delegate()
		{
			this.OnClickExecuteButton();
		});
	}
	private void OnClickExecuteButton()
	{
		if (this.CurrentPage == null)
		{
			return;
		}
		// Clicks for a gacha whose tab is not the active one are ignored.
		if (!this.CurrentPage.IsActiveTabCorrect(this.gacha))
		{
			return;
		}
		if (this.gacha.PayType == GachaPayType.TicketLink)
		{
			// The current page is pushed on the stack before teardown so the ticket page can
			// return to it.
			this.CurrentPage.InitializeForPageTransition();
			Page.stack.Push(Page.current);
			this.CurrentPage.Teardown();
			CallTicketPage callTicketPage = CallTicketPage.ShowCallTicketPage();
			callTicketPage.Prepare(-1, this.gacha.Interface.Master.Id);
		}
		else
		{
			this.ConfirmExecute();
		}
	}
	private void ConfirmExecute()
	{
		if (this.CurrentPage == null)
		{
			return;
		}
		// IsExecuting is set before the popup and cleared only on cancel or request failure, so
		// repeated clicks during confirmation or the request do nothing.
		if (this.CurrentPage.IsExecuting)
		{
			return;
		}
		this.CurrentPage.IsExecuting = true;
		// Uses the interface master's name when the interface differs from the base interface,
		// otherwise the gacha's own name.
		string arg = (this.gacha.Interface.Master.Id != this.gacha.BaseInterface.Master.Id) ? this.gacha.Interface.Master.Name : this.gacha.Name;
		int num = this.gacha.ComputeCost(this.ExecuteCount);
		string format = "無料コールを実行します。\nよろしいですか？";
		// Captured now, so the request carries the free-release state seen when the popup opened.
		bool isFreeReleasedExecute = this.gacha.FreeReleased;
		// Daily free calls keep the plain free message; other calls name the gacha, and paid calls
		// also show the cost and its name.
		if (!this.IsFreeGacha)
		{
			if (!this.gacha.HasCost || isFreeReleasedExecute)
			{
				format = "{0}を\nコールしますか？";
			}
			else
			{
				format = "{0}で\n{1}{2}を消費して\nコールしますか？";
			}
		}
		string message = string.Format(format, arg, num.NumberWithDelimiter(), this.gacha.CostName);
		Popup.Instance.Open(message).Done(delegate
		{
			this.ExecuteGacha(isFreeReleasedExecute);
		}).Fail(delegate
		{
			this.CurrentPage.IsExecuting = false;
		});
	}
	private void ExecuteGacha(bool isFreeReleasedExecute)
    {
        if (CurrentPage == null)
        {
            return;
        }
        API.ExecuteGachaRequest request = new API.ExecuteGachaRequest();
        request.Id = gacha.Id;
        request.Count = ExecuteCount;
        request.IsFreeGacha = IsFreeGacha;
        request.IsFreeReleasedExecute = isFreeReleasedExecute;
        API.Requester requester = new API.Requester();
        // Errors are reported by the Fail handler below rather than by the requester's own popup.
        requester.IsUsingPopupWhenError = false;
        requester.Add(request).Done(delegate(API.Response res)
        {
            API.ExecuteGachaResponse executeGachaResponse = (API.ExecuteGachaResponse)res;
            SingletonMonoBehaviour<UserService>.Instance.AddUnitsFromResponses(executeGachaResponse.NewUnits);
            SingletonMonoBehaviour<UserService>.Instance.UpdateItemsFromResponses(executeGachaResponse.NewItems);
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(executeGachaResponse.Wallet);
            SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(executeGachaResponse.Updates);
            SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(executeGachaResponse.UpdatedUnits);
            // When the response carries gachas, the user's gacha data and the page's interface map
            // are rebuilt.
            if (executeGachaResponse.Gachas != null)
            {
                SingletonMonoBehaviour<UserService>.Instance.PrepareGachas(executeGachaResponse.Gachas);
                CurrentPage.PrepareGachaInterfaceMap();
            }
            GachaParameter param = new GachaParameter();
            param.Gacha = gacha;
            param.Count = ExecuteCount;
            param.IsGachaFree = IsFreeGacha;
            param.GachaResponse = executeGachaResponse;
            param.IsTicket = false;
            param.PlayGradeUpAnimation = executeGachaResponse.PlayGradeUpAnimation;
            param.InformationFrom = null;
            param.TabNoFrom = CurrentPage.TabNoFrom;
            // The back key is locked, the page is pushed for return and an overlay is shown before
            // teardown, so input is blocked until the controller switches to the gacha flow.
            SingletonMonoBehaviour<BackKeyService>.Instance.Lock(BackKeyLayer.Default);
            Page.stack.Push(CurrentPage);
            CurrentPage.InitializeForPageTransition();
            InvisibleOverlay.Instance.Show(4);
            CurrentPage.TeardownAsPromise().Done(delegate
            {
                MyPageController myPageController = (MyPageController)SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController();
                myPageController.SwitchGacha(param);
            });
        }).Fail(delegate(API.Response res)
        {
            CurrentPage.IsExecuting = false;
            API.ErrorResponse errorResponse = (API.ErrorResponse)res;
            // Code 1001 opens the shop select popup with the server message; any other error shows
            // a plain message.
            if (errorResponse.Code == 1001)
            {
                SelectPopup.ShopPopup(errorResponse.Message, null);
            }
            else
            {
                Popup.Instance.Message(errorResponse.Message);
            }
        });
        requester.Start();
    }
}
