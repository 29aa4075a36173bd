/*
 * Reports app sessions, tutorial completion, level-ups, purchases and a daily paying-user event to
 * the MAT tracking SDK through MATBinding. Awake initialises the SDK once from Setting and then
 * sets isInit. Every public method and the resume handler check isInit first, so when either
 * setting is empty all of them do nothing.
 */
using System;
using UnityEngine;
using MATSDK;

public class MATService : SingletonMonoBehaviour<MATService> {
  [Serializable]
  public class ReceiptData {
    public string receipt;
    public string signature;
  }

  /// <summary>
  /// Set only at the end of a completed Awake. It gates every later call to MATBinding.
  /// </summary>
  bool isInit;

  void Awake() {
    string advertiserId = Setting.Instance.MATAdvertiserId;
    string conversionKey = Setting.Instance.MATConversionKey;

    if (string.IsNullOrEmpty(advertiserId) || string.IsNullOrEmpty(conversionKey)) {
      // if advertiserId, conversionKey empty, tracking stays disabled.
      return;
    }

    MATBinding.Init(Setting.Instance.MATAdvertiserId, Setting.Instance.MATConversionKey);
    MATBinding.CheckForDeferredDeeplink();
    MATBinding.AutomateIapEventMeasurement(true);

    // Debug builds attach a MATDelegate component, enable delegate callbacks and debug mode, and
    // allow duplicate events.
    if (Debug.isDebugBuild) {
      NGUITools.AddMissingComponent<MATDelegate>(gameObject);
      MATBinding.SetDelegate(true);
      MATBinding.SetDebugMode(true);
      MATBinding.SetAllowDuplicates(true);
    }

    // measure app session.
    MATBinding.MeasureSession();
    isInit = true;
  }

  void OnApplicationPause(bool pauseStatus) {
    // A pauseStatus of false means the app is resuming, so each return to the foreground is
    // measured as a new session.
    if (!pauseStatus && isInit) {
      // measure app session.
      MATBinding.MeasureSession();
    }
  }

  public void SetUserId() {
    if (!isInit) {
      return;
    }

    MATBinding.SetUserId(Account.Instance.Id);
    if (!string.IsNullOrEmpty(Account.Instance.RegistrationId)) {
      MATBinding.SetGoogleUserId(Account.Instance.RegistrationId);
    }
  }

  public void TutorialComplete() {
    if (!isInit) {
      return;
    }

    var evt = new MATEvent("tutorial_complete");

    MATBinding.MeasureEvent(evt);
  }

  public void LevelAchieved(int level) {
    if (!isInit) {
      return;
    }

    MATBinding.MeasureEvent(new MATEvent("level_achieved") {
      level = level,
    });
  }

  public void Purchase(API.LunaStoneResponse item, string payload, string receiptAndSignature) {
    if (!isInit) {
      return;
    }

    var evt = new MATEvent("purchase");
    evt.currencyCode = "JPY";
    // The revenue is the item price converted to double and reported under the JPY currency code.
    evt.revenue = (double)item.Price;
    evt.contentId = item.Identifier; // item id.
    // receiptAndSignature is JSON with receipt and signature fields. When it parses to null, the
    // event is sent without receipt data.
    var data = JsonUtility.FromJson<ReceiptData>(receiptAndSignature);
    if (data != null) {
      evt.receipt = data.receipt;
      evt.receiptSignature = data.signature;
    }
    var eventItem = new MATItem(item.Name);
    eventItem.revenue = (double)item.Price;
    eventItem.attribute1 = item.Identifier;
    eventItem.attribute2 = payload;
    evt.eventItems = new MATItem[]{eventItem};

    MATBinding.MeasureEvent(evt);
  }

  public void UniquePaidUsersPerDay() {
    if (!isInit) {
      return;
    }

    var evt = new MATEvent("UniquePaidUsersPerDay");

    MATBinding.MeasureEvent(evt);
  }
}
