/*
 * Runs the popup where the player adds points to a guild facility and sends them to the server.
 * Open closes any earlier wrapper and calls PrepareView, which binds the facility, caches the
 * child labels, wires the buttons and shows the popup. Each invest, reset or server reply changes
 * the pending InvestPoint and then calls UpdateView to redraw every label, the slider and which
 * invest buttons are enabled. Regist sends InvestPoint, applies the returned facility and user
 * updates, and plays the effect animations. Those animation subscriptions live in
 * animationEventResources, which Regist and Close clear.
 */
using System;
using System.Linq;
using UnityEngine;
using Promises;
using UniRx;

public class GuildInstallationPopup : MonoBehaviour
{
  /// <summary>
  /// Cached by the Instance getter; it is not cleared by Close.
  /// </summary>
  private static GuildInstallationPopup instance;

  Popup popup;


  [SerializeField]
  public Transform popupTransform;
  [SerializeField]
  public UIButton invest1000Button;
  [SerializeField]
  public UIButton invest10000Button;
  [SerializeField]
  public UIButton invest100000Button;
  [SerializeField]
  public UIButton invest1000000Button;
  [SerializeField]
  public UI2DSprite installationSprite;
  [SerializeField]
  public Transform levelUpEffectTransform;
  [SerializeField]
  public Transform levelUpLabelTransform;
  [SerializeField]
  public Animator levelUpEffectAnimator;
  [SerializeField]
  public Animator levelUpLabelAnimator;
  [SerializeField]
  public Transform investCountTransform;
  [SerializeField]
  public UIButton okButton;
  [SerializeField]
  public UIButton cancelButton;
  [SerializeField]
  public UIButton resetButton;
  [SerializeField]
  public UILabel titleLabel;
  [SerializeField]
  public Transform installationStatusTransform;

  /// <summary>
  /// Holds the animation-end subscriptions from Regist. Clearing it disposes them, so a pending
  /// callback cannot hide objects or swap sprites after a new request or a close.
  /// </summary>
  CompositeDisposable animationEventResources = new CompositeDisposable();

  public static GuildInstallationPopup Instance
  {
    get
    {
      if (instance == null)
      {
        // Finds the "L5" root, then its "GuildInstallationPopUp" child, and attaches this
        // component there only if it is missing.
        instance = NGUITools.AddMissingComponent<GuildInstallationPopup>(GameObject.Find("L5").transform.Find("GuildInstallationPopUp").gameObject);
      }
      return instance;
    }
  }

  public Promise Open(GuildFacility facility)
  {
    // Drops the previous wrapper before PrepareView builds a new one, so two wrappers never drive
    // the same transform.
    if (popup != null)
    {
      popup.Close();
    }

    return PrepareView(facility);
  }

  int HavePoint
  {
    get
    {
      // The training room spends contribution; every other facility type spends coin.
      return Facility.FacilityType == GuildFacility.Type.TrainingRoom ? SingletonMonoBehaviour<UserService>.Instance.Player.ContributionAmount : SingletonMonoBehaviour<UserService>.Instance.Player.Coin; 
    }
  }

  GuildFacility Facility { get; set; }

  int InvestPoint { get; set; }

  /// <summary>
  /// Facility points as they would be after the pending investment; Level and IsMaxLevel are
  /// derived from this value, not from the stored level.
  /// </summary>
  long CurrentPoint { get { return Facility.CurrentPoint + InvestPoint; } }

  int Level { get { return Facility.GetLevel(CurrentPoint); } }
  bool IsMaxLevel { get { return Level >= Facility.MaxLevel; } }
  /// <summary>
  /// The most that can still be added. It is the smaller of the points left after the pending
  /// amount and the points left before max level. Example: 50,000 held, 20,000 pending, 100,000
  /// total to max, 90,000 current gives min(30,000, 10,000) = 10,000.
  /// </summary>
  long RemainCoin { get { return Math.Min((long)(HavePoint - InvestPoint), Facility.GetTotalTillNextLevelByLevel(Facility.MaxLevel) - CurrentPoint); } }

  UILabel GoldLabel { get; set; }
  UILabel CountLabel { get; set; }
  UILabel StatusLabel { get; set; }

  UISlider PointSlider { get; set; }
  UILabel SliderNumberLabel { get; set; }

  Promise PrepareView(GuildFacility facility)
  {
    Facility = facility;

    popup = new Popup(transform);

    // Each open starts with nothing pending, even if an earlier open was closed with an amount
    // still set.
    InvestPoint = 0;

    installationSprite.sprite2D = facility.GetIconSprite(false);

    levelUpEffectTransform.gameObject.SetActive(false);
    levelUpLabelTransform.gameObject.SetActive(false);

    string denominationButton = GuildFacility.FacilityDenominationButtonMap[facility.FacilityType];
    invest1000Button.transform.Find("Label").GetComponent<UILabel>().text = string.Format("+1,000{0}", denominationButton);
    invest10000Button.transform.Find("Label").GetComponent<UILabel>().text = string.Format("+10,000{0}", denominationButton);
    invest100000Button.transform.Find("Label").GetComponent<UILabel>().text = string.Format("+100,000{0}", denominationButton);
    invest1000000Button.transform.Find("Label").GetComponent<UILabel>().text = string.Format("+1,000,000{0}", denominationButton);

    GoldLabel = investCountTransform.Find("Gold").GetComponent<UILabel>();
    CountLabel = investCountTransform.Find("Count").GetComponent<UILabel>();

    installationStatusTransform.Find("BG/Explanation").GetComponent<UILabel>().text = facility.EnhanceTypeExplanation;

    StatusLabel = installationStatusTransform.Find("BG/Status").GetComponent<UILabel>();

    var slider = installationStatusTransform.Find("Slider");
    PointSlider = slider.GetComponent<UISlider>();
    SliderNumberLabel = slider.Find("Number").GetComponent<UILabel>();

    // SetOnClick clears the click list first, so opening again replaces the handlers instead of
    // stacking them.
    Action<UIButton, int> CreateInvestButton = (UIButton button, int point) =>
    {
      SetOnClick(button, () => Invest(point));
    };

    CreateInvestButton(invest1000Button, 1000);
    CreateInvestButton(invest10000Button, 10000);
    CreateInvestButton(invest100000Button, 100000);
    CreateInvestButton(invest1000000Button, 1000000);

    // A held button repeats the same amount. This is skipped for buttons that have no
    // HoldPressComponent.
    Action<UIButton, int> CreateHoldInvestButton = (UIButton button, int point) =>
    {
      SetOnHold(button, () => Invest(point));
    };

    CreateHoldInvestButton(invest1000Button, 1000);
    CreateHoldInvestButton(invest10000Button, 10000);
    CreateHoldInvestButton(invest100000Button, 100000);
    CreateHoldInvestButton(invest1000000Button, 1000000);

    SetOnClick(resetButton, () =>
    {
      InvestPoint = 0;

      UpdateView(false);
    });

    // OK sends the request. Cancel closes through the same Close used from outside, which also
    // drops animation subscriptions.
    SetOnClick(okButton, Regist);
    SetOnClick(cancelButton, Close);
    UpdateView(false);
    return popup.Open();
  }

  void UpdateView(bool immediate)
  {
    GoldLabel.text = StringExtensions.NumberWithDelimiter(HavePoint);

    // Only a positive gain is shown after the current level; zero or less adds nothing.
    int levelDifference = Level - Facility.CurrentLevel;
    string levelDifferenceString = levelDifference <= 0 ? string.Empty : string.Format("[23FFAAFF]+{0}[-]", levelDifference);
    titleLabel.text = string.Format("{0} Lv.{1}{2}", Facility.DisplayString, Facility.CurrentLevel, levelDifferenceString);

    API.GuildFacilityMasterResponse currentMaster = Facility.GetMaster(Level);
    // These defaults are used when GetMaster returns null for the computed level.
    float enhanceRate = 0;
    int itemId = 1;
    if (currentMaster != null)
    {
      enhanceRate = currentMaster.EnhanceRate;
      itemId = currentMaster.IconId;
    }

    // The enhance rate is formatted as a percentage with two decimals.
    StatusLabel.text = string.Format("{0} ＋{1:P2}", Facility.EnhanceTypeDisplayString, enhanceRate);

    GuildFacility.Condition condition = Facility.GetConditionByLevel(Level);

    float sliderValue = 0;
    if (IsMaxLevel)
    {
      sliderValue = 1;
    }
    else if (Level == 1)
    {
      sliderValue = CurrentPoint / (float)condition.Before;
    }
    else
    {
      // For higher levels the fill counts from the total reached at the previous level. Example:
      // previous total 5,000, current 6,500, condition.Before 3,000 gives 0.5.
      sliderValue = (CurrentPoint - Facility.GetTotalTillNextLevelByLevel(Level - 1)) / (float)condition.Before;
    }

    PointSlider.value = sliderValue;

    long requiredPointToNextLevel = Facility.GetTotalTillNextLevelByLevel(Level);
    // Clamped at zero, so the label never shows a negative remainder.
    string restPointString = string.Format("{0}{1}", Math.Max(requiredPointToNextLevel - CurrentPoint, 0).NumberWithDelimiter(), GuildFacility.FacilityDenominationMap[Facility.FacilityType]);
    SliderNumberLabel.text = IsMaxLevel ? string.Empty : restPointString;

    // Buttons unlock from the smallest amount upward. A button is enabled only while RemainCoin is
    // at least its amount. With RemainCoin 10,000, only the 1,000 and 10,000 buttons are enabled.
    if (IsRemaining(1000) || IsMaxLevel)
    {
      UpdateInvestButtonView(false, false, false, false, immediate);
    }
    else if (IsRemaining(10000))
    {
      UpdateInvestButtonView(true, false, false, false, immediate);
    }
    else if (IsRemaining(100000))
    {
      UpdateInvestButtonView(true, true, false, false, immediate);
    }
    else if (IsRemaining(1000000))
    {
      UpdateInvestButtonView(true, true, true, false, immediate);
    }
    else
    {
      UpdateInvestButtonView(true, true, true, true, immediate);
    }

    CountLabel.text = StringExtensions.NumberWithDelimiter(InvestPoint);

    // Sending is possible only when something is pending.
    okButton.isEnabled = InvestPoint > 0;
  }

  void Invest(int point)
  {
    // Ignores the press at max level or when RemainCoin is below the amount. This is the same rule
    // that disables the buttons, and it also covers repeated hold presses.
    if (IsMaxLevel || IsRemaining(point))
    {
      return;
    }

    InvestPoint += point;

    UpdateView(false);
    SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.EnterSmall);
  }

  bool IsRemaining(int point)
  {
    // True when the amount does not fit, not when some remains.
    return RemainCoin < point;
  }

  void UpdateInvestButtonView(bool a, bool b, bool c, bool d, bool immediate)
  {
    invest1000Button.SetEnabled(a, immediate);
    invest10000Button.SetEnabled(b, immediate);
    invest100000Button.SetEnabled(c, immediate);
    invest1000000Button.SetEnabled(d, immediate);
  }

  void SetOnClick(UIButton button, EventDelegate.Callback callback)
  {
    button.onClick.Clear();
    button.onClick.Add(new EventDelegate(callback));
    button.gameObject.GetComponent<SoundEffectComponent>().AddMissingEvent();
  }

  void SetOnHold(UIButton button, EventDelegate.Callback callback)
  {
    var holdPressComponent = button.GetComponent<HoldPressComponent>();
    if (holdPressComponent == null)
    {
      return;
    }

    holdPressComponent.onHoldPress.Clear();
    holdPressComponent.onHoldPress.Add(new EventDelegate(callback));
    // Repeat interval passed to the hold component for repeated invests.
    holdPressComponent.interval = 0.1f;
  }

  void Regist()
  {
    API.Requester requester = new API.Requester();
    API.InvestRequest request = new API.InvestRequest();
    // The facility id sent is the enum's integer value.
    request.FacilityId = (int)Facility.FacilityType;
    request.Value = InvestPoint;

    // Captured before the reply overwrites the facility, so a level-up can be detected afterwards.
    int prevLevel = Facility.CurrentLevel;

    animationEventResources.Clear();

    // 投資・排出音
    SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GetItem);

    requester.Add(request).Done(
      res =>
      {
        API.InvestResponse response = res as API.InvestResponse;

        // The server's facility replaces the local state, and UpdateFromResponse applies the
        // returned user changes. HavePoint reads those user values.
        Facility.UpdateFromFacility(new GuildFacility(response.Facility));
        SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);

        levelUpEffectTransform.gameObject.SetActive(true);

        // エフェクト
        levelUpEffectAnimator.PlayDefaultAsObservable().Subscribe(
          _ =>
          {
            levelUpEffectTransform.gameObject.SetActive(false);
          }
          ).AddTo(animationEventResources);

        // The label animation, level-up sound and sprite swap run only when the reply moved the
        // level.
        if (prevLevel != Facility.CurrentLevel)
        {
          levelUpLabelTransform.gameObject.SetActive(true);
          SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.LevelUp);
          levelUpLabelAnimator.PlayDefaultAsObservable().Subscribe(
            _ =>
            {
              levelUpLabelTransform.gameObject.SetActive(false);
              // The sprite swap waits until the label animation ends. The popup icon and the
              // matching "BG" plus facility-name child of the guild background both take the new
              // level's sprite.
              installationSprite.sprite2D = Facility.GetIconSprite(false);

              Transform backgroundTransform = MyPageManager.GetGuildBacktroundTransform();
              // 変更した施設カテゴリの背景に合わせて表示を更新
              string shortFacilityName = string.Format("BG{0}", GuildFacility.FacilityNameMap[Facility.FacilityType]);
              backgroundTransform.Find(shortFacilityName).GetComponent<SpriteRenderer>().sprite = Facility.GetIconSprite(true);

            }).AddTo(animationEventResources);
        }

        // The pending amount is already applied server-side, so it resets and the view redraws
        // from the new facility values.
        InvestPoint = 0;
        UpdateView(false);
      }
      ).Fail(
      res =>
      {
        API.ErrorResponse err = (API.ErrorResponse)res;
        // For error code 1002 the popup closes, the user's guild is cleared, and the guild select
        // page opens. This handler does nothing for any other code.
        if (err.Code == 1002)
        {
          popup.Close().Done(() =>
          {
            SingletonMonoBehaviour<UserService>.Instance.Guild = null;

            Page.manager.PrepareGuildSelectPage();
          });
        }
      }
      );
    requester.Start();
  }

  public void Close()
  {
    // Disposes pending animation callbacks first. Nulling popup lets a later Open skip the extra
    // close.
    animationEventResources.Clear();
    if (popup != null)
    {
      popup.Close();
      popup = null;
    }
  }

  /// <summary>
  /// Lets PopupBase show and hide the transform passed in; Open and Close forward to Show and Hide.
  /// </summary>
  class Popup : PopupBase
  {
    Transform transform;

    public Popup(Transform transform)
    {
      this.transform = transform;
    }

    protected override Transform PopupTransform
    {
      get { return transform; }
    }

    public Promise Open()
    {
      return Show();
    }

    public Promise Close()
    {
      return Hide();
    }
  }

}
