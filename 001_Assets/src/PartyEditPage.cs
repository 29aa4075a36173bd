/*
 * Lets the player rearrange units across all of their parties in a carousel, and sends only the
 * changed parties to the server when the page closes. Prepare first fetches the parties. It then
 * caches the carousel, clones the user's parties into editingPartyMap on first preparation,
 * preloads bundles for the centered party and builds one PartyEditItem per party. Each carousel
 * centering runs OnCenter, which flags the page for saving, loads the new center's assets and
 * shows motions only on that item. OnReadyTeardownAsObservable runs SaveEditedParties when
 * willSave is set, which posts the differing parties with the centered party as primary.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using Promises;

public class PartyEditPage : PartySelectPageBase
{
  public class SelectedUnit
  {
    public int PartyId { get; set; }

    public int Index { get; set; }

    public Unit Unit { get; set; }

    public GameObject UnitObject { get; set; }

    /// <summary>
    /// The unit at slot 0 of a party is treated as its leader.
    /// </summary>
    public bool IsLeader {
      get {
          return Index == 0;
      }
    }
  }

  protected class SelectedParty
  {
    public int PartyId { get; set; }
    public Party Party { get; set; }
  }

  public enum EditMode {
    SINGLE = 1,

    MULTIPLE = 2
  }

  /// <summary>
  /// Static, so the mode and the isEdited and willSave flags outlive a page instance; Teardown
  /// clears isEdited and a successful save clears willSave.
  /// </summary>
  public static PartyEditPage.EditMode editMode;
  private static string partyEditItemPrefabName = "Party/Prefabs/PartyEditItem";
  /// <summary>
  /// Working parties keyed by party id; edits land here, and UserService receives them only through
  /// ReplacePartyMap after a successful save.
  /// </summary>
  protected Dictionary<int, Party> editingPartyMap = new Dictionary<int, Party> ();
  /// <summary>
  /// One carousel item per party id, reused across Prepare calls by FindOrCreatePartyEditItem.
  /// </summary>
  protected Dictionary<int, PartyEditItem> partyEditItemMap = new Dictionary<int, PartyEditItem> ();
  protected virtual Dictionary<string, Unit> UnitMap {
    get {
      return SingletonMonoBehaviour<UserService>.Instance.UnitMap;
    }
  }

  protected int UserPartyId {
    get {
      return SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
    }
  }

  protected Dictionary<Unit, bool> unitClickableMap;
  public static bool isEdited;
  public static bool willSave;
  protected PartyEditPage.SelectedUnit selectedUnit;
  private UILoopableCarousel carousel;
  private GameObject partyEditItemPrefab;
  private ItemListManager itemListManager;
  private int CenterPartyId;

  public override void Prepare()
  {
      Prepare(UserPartyId);
  }
  /// <summary>
  /// centerPartyId is used only on first preparation; on later calls the carousel's current item
  /// decides the center, so the last viewed party stays in view.
  /// </summary>
  public void Prepare(int centerPartyId)
  {
      // Paired with RestituteEnergy at the end of the slide-in callback, so it covers the whole
      // asynchronous preparation.
      SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
      UseSubHeader("パーティ編成");

      UseBGM(PageBgm.MyPage);
      UseBackground("MyPage/UnitBG");
      FetchParties().Done(()=> {
          PrepareCache();
          // Removing before adding keeps a single OnCenter subscription when Prepare runs more
          // than once.
          carousel.onCurrentItemChanged -= OnCenter;
          carousel.onCurrentItemChanged += OnCenter;
          PreparePart();
          // Cloning only on first preparation keeps unsaved edits when the page is prepared again.
          if (!IsPrepared) {
            PrepareEditingPartyMap();
          }
          // Must be set before PrepareAssetBundle, whose core reads
          // editingPartyMap[CenterPartyId].
          CenterPartyId = carousel.CurrentItem == null ? centerPartyId : carousel.CurrentItem.GetComponent<PartyEditItem>().PartyId;

          PrepareAssetBundle().Done(() =>
          {
            PreparePartyList();
            if (!IsPrepared) {
              // centerPartyId must be a key of partyEditItemMap here, or the dictionary lookup
              // throws.
              carousel.CenterOnImmediately(partyEditItemMap[centerPartyId].gameObject);
            }
            Prepared();
            Enable();
            SlideInAll().Done(() =>
              {
                IndividualTutorialData.CheckPrefsAndShowStill(
                  IndividualTutorialData.HashKey.UnitTutorial2,
                  TutorialMessageId.UnitTutorial2);
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
              });
          });
      });
  }
  public override void Teardown()
  {
    SlideOutAll().Done(() =>
    {
      Disable();
      isEdited = false;
    });
  }
  /// <summary>
  /// Completes at once when nothing needs saving; otherwise it waits for the save and turns a
  /// rejected save into OnError.
  /// </summary>
  public override IObservable<UniRx.Unit> OnReadyTeardownAsObservable()
  {
    return Observable.Create<UniRx.Unit>((observer) =>
    {
      if (willSave) {
        SaveEditedParties().Done(() => {
          observer.OnNext(UniRx.Unit.Default);
          observer.OnCompleted();
        }).Fail(() => {
          observer.OnError(new System.Exception());
        });
      } else {
        observer.OnNext(UniRx.Unit.Default);
        observer.OnCompleted();
      }
      return null;
    });
  }

  private void PrepareCache()
  {
    // The carousel and its ItemListManager sit on the same GameObject at this fixed hierarchy
    // path.
    Transform editPanelTransform = transform.Find ("PartyPanel/Tween/EditPanel/Scroll View/Carousel");
    carousel = editPanelTransform.GetComponent<UILoopableCarousel> ();
    itemListManager = editPanelTransform.GetComponent<ItemListManager>();
    partyEditItemPrefab = Resources.Load<GameObject>(partyEditItemPrefabName);
  }
  private void PreparePart()
  {
    Transform partyPanel = transform.Find ("PartyPanel");
    GameObject partyPanelObject = partyPanel.gameObject;
    // Registers the panel with two world points, 1000 units to its right and at its own origin,
    // for the slide animations.
    AddPart (
      partyPanelObject,
      partyPanel.TransformPoint(new Vector3(1000.0f, 0f, 0f)),
      partyPanel.TransformPoint(new Vector3(0f, 0f, 0f))
    );
  }
  /// <summary>
  /// Queues motion and dress-up part bundles only for the centered party's units; other parties are
  /// loaded when OnCenter makes them the center.
  /// </summary>
  protected override void PrepareAssetBundleCore()
  {
    Party currentEditingParty = editingPartyMap[CenterPartyId];
    List<Unit> targetUnits = SingletonMonoBehaviour<UserService>.Instance.Player.PartyUnits (currentEditingParty);
    foreach (var unit in targetUnits)
    {
      SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(unit.CurrentMotionAssetBundlePath, 0, false);
      unit.EquippedDressupParts.ForEach(item => {
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(item.PartsAssetBundlePath, 0, false);
      });
    }
  }
  private void PrepareEditingPartyMap()
  {
    Dictionary<int, Party> userPartyMap = SingletonMonoBehaviour<UserService>.Instance.PartyMap;
    // Stores each party's Clone() result rather than the Party object held by UserService.
    foreach (var kvp in userPartyMap.OrderBy(kvp => kvp.Key))
    {
      editingPartyMap[kvp.Key] = kvp.Value.Clone();
    }
  }
  private void PreparePartyList()
  {
    foreach (var kvp in editingPartyMap)
    {
      int partyId = kvp.Key;
      Party party = kvp.Value;
      PartyEditItem partyEditItem = FindOrCreatePartyEditItem(partyId);
      partyEditItem.Prepare(partyId, party);

      // Only the centered party builds its unit objects now; the others do so when OnCenter
      // centers them.
      if (partyId == CenterPartyId) {
        partyEditItem.PrepareUnits();
      }
    }
    // Passes every item to the list manager, including those created on earlier Prepare calls.
    itemListManager.Initialize(partyEditItemMap.Values.Select(i => i.gameObject));
  }

  private PartyEditItem FindOrCreatePartyEditItem(int partyId)
  {
    // An item is created through the list manager only when the party has none yet.
    if (!partyEditItemMap.ContainsKey(partyId)) {
      GameObject itemObject = itemListManager.CreateItem(Resources.Load<GameObject>("Party/Prefabs/PartyEditItem"));
      PartyEditItem itemScript = itemObject.GetComponent<PartyEditItem>();
      partyEditItemMap.Add(partyId, itemScript);
    }
    return partyEditItemMap[partyId];
  }
  private void OnCenter(GameObject centeredObject)
  {
    // Any centering, even back onto the same party, marks the page for saving on teardown.
    willSave = true;

    var partyId = centeredObject.GetComponent<PartyEditItem>().PartyId;
    if (CenterPartyId != partyId) {
      SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
      CenterPartyId = partyId;
    }
    // Units are built once the centered party's bundles are ready, while the other items' motions
    // are hidden at once.
    PrepareAssetBundle().Done(() => CreateCenteredParty(centeredObject));
    HideMotionsWithoutCenteredParty(centeredObject);
  }

  private void CreateCenteredParty(GameObject centeredObject)
  {
    PartyEditItem itemScript = centeredObject.GetComponent<PartyEditItem>();
    itemScript.PrepareUnits();
  }

  private void HideMotionsWithoutCenteredParty(GameObject centeredObject)
  {
    var list = itemListManager.ItemList;
    foreach (GameObject itemObject in list)
    {
      PartyEditItem itemScript = itemObject.GetComponent<PartyEditItem>();
      if (itemObject == centeredObject) {
        itemScript.ShowMotion();
      } else {
        itemScript.HideMotion();
      }
    }
  }
  private Promise SaveEditedParties()
  {
    Deferred d = new Deferred();
    var request = new API.SavePartyRequest();
    request.Parties = CreatePartiesParameter();
    // The party centered at save time becomes the primary party.
    var centerPartyId = carousel.CurrentItem.GetComponent<PartyEditItem>().PartyId;
    request.PrimaryPartyId = centerPartyId;
    // Skips the request when no party changed and the primary stays the same; e.g. no edits with
    // party 2 centered and the user's party id 2 resolves at once.
    if (request.Parties.Count <= 0 && UserPartyId == centerPartyId) {
      return d.Resolve();
    }

    // The primary id is switched before the request and restored if the request fails.
    int beforePrimaryId = SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
    SingletonMonoBehaviour<UserService>.Instance.Player.PartyId = centerPartyId;

    var requester = new API.Requester();
    requester.Add(request).Done(res => {
      var response = (API.SavePartyResponse) res;
      // On success the edited parties replace UserService's map before the response updates are
      // applied.
      SingletonMonoBehaviour<UserService>.Instance.ReplacePartyMap (editingPartyMap);
      SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse (response.Updates);
      willSave = false;
      d.Resolve ();
    }).Fail(res => {
      SingletonMonoBehaviour<UserService>.Instance.Player.PartyId = beforePrimaryId;
      Debug.Log(((API.ErrorResponse) res).Message);
      d.Reject();
    });
    requester.Start();
    return d.Promise();
  }

  /// <summary>
  /// A party counts as changed when any slot, up to the shorter unit list, holds a different unit
  /// id; parties unknown to UserService are ignored. E.g. user [A,B,C] against edited [A,C,B]
  /// differs at slot 1 and is sent, while edited [A,B] against user [A,B,C] matches and is not.
  /// </summary>
  protected List<object> CreatePartiesParameter()
  {
    Dictionary <int, Party> userPartyMap = SingletonMonoBehaviour<UserService>.Instance.PartyMap;
    Dictionary <int, Party> updatedPartyMap = new Dictionary<int, Party>();

    foreach (KeyValuePair<int, Party> kvp in editingPartyMap)
    {
      if (!userPartyMap.ContainsKey(kvp.Key)) { continue; }

      Party userParty = userPartyMap[kvp.Key];
      List<Unit> editingUnits = kvp.Value.Units;

      for (int i = 0; i < editingUnits.Count; i++)
      {
        Unit editingUnit = editingUnits[i];
        if (userParty.Units.Count <= i) { break; }

        Unit userUnit = userParty.Units[i];
        if (editingUnit.Id != userUnit.Id)
        {
          // The break after Add keeps a party from being added twice.
          updatedPartyMap.Add(kvp.Key, kvp.Value);
          break;
        }
      }
    }

    List<object> partiesParameter = new List<object> (editingPartyMap.Count);
    foreach (var kvp in updatedPartyMap)
    {
      Party editedParty = kvp.Value;
      // The leader id is sent on its own, and the remaining members go in order under member_ids.
      List<Unit> editingUnits = editedParty.UnitsWithoutLeader;
      List<object> unitsParameter = new List<object> (editingUnits.Count);

      foreach (Unit editingUnit in editingUnits)
      {
        unitsParameter.Add (editingUnit.Id);
      }

      Dictionary<string, object> partyParameter = new Dictionary<string, object> (3);
      partyParameter.Add ("id", kvp.Key);
      partyParameter.Add ("leader_id", editedParty.Leader.Id);
      partyParameter.Add ("member_ids", unitsParameter);

      partiesParameter.Add (partyParameter);
    }

    return partiesParameter;
  }
}
