/*
 * Lays out a page's unit list as a grid of pooled row and item objects, and sorts, filters and
 * persists the sort choices behind it. Sort runs the filter chosen by RefineMode, then the sort
 * chosen by SortMode, and reverses the result for descending order, using lookup tables that
 * subclasses fill through virtual factory methods. Saved settings live in PrefsUtil under a key
 * picked by PrepareSortPrefsKey, so that call must come before saving, resetting or loading.
 * Loading turns stored enum values into the matching popup button objects, and saving reads the
 * enum back from the names of the objects held in currentSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ListPageBase : Page
{
    public enum SortBy {
        None,
        Attribute,
        Rarity,
        Realm,
        GetDate,
        Type,
        Level,
        Hp,
        Attack,
        Speed,
        Awake,
        BaseEffect
    }

    public enum SortOrder {
        ASC,
        DESC
    }

    public enum Refine {
        All,
        Unit,
        Art
    }

    /// <summary>
    /// Keys are the names of the popup's sort buttons, not display text. A button named "3" stands
    /// for Rarity, and None has no button.
    /// </summary>
    protected Dictionary<string, SortBy> sortByNameMap = new Dictionary<string, SortBy>() {
        { "1", SortBy.Realm },
        { "2", SortBy.GetDate },
        { "3", SortBy.Rarity },
        { "4", SortBy.Type },
        { "5", SortBy.Attribute },
        { "6", SortBy.Level },
        { "7", SortBy.Hp },
        { "8", SortBy.Attack },
        { "9", SortBy.Speed },
        { "10", SortBy.Awake },
        { "11", SortBy.BaseEffect },
    };

    protected Dictionary<string, SortOrder> sortOrderNameMap = new Dictionary<string, SortOrder>() {
        { "AscendingOrder", SortOrder.ASC },
        { "DescendingOrder", SortOrder.DESC },
    };

    protected Dictionary<string, Refine> refineNameMap = new Dictionary<string, Refine>() {
        { "All", Refine.All },
        { "Unit", Refine.Unit },
        { "Art", Refine.Art },
    };

    /// <summary>
    /// Stays null until PrepareSortPrefsKey runs, so art and normal lists keep separate saved
    /// settings.
    /// </summary>
    private string sortPrefsKey;

    /// <summary>
    /// Maps each setting key to the popup button object currently selected for it. SaveSortSettings
    /// reads only this, so it must be assigned before saving.
    /// </summary>
    protected Dictionary<string, GameObject> currentSetting;

    [SerializeField]
    protected SortOrder order = SortOrder.ASC;

    public SortOrder Order {
        get { return order; }
        set { order = value; }
    }

    [SerializeField]
    protected SortBy sortMode = SortBy.None;

    public SortBy SortMode {
        get { return sortMode; }
        set { sortMode = value; }
    }

    [SerializeField]
    protected Refine refineMode = Refine.All;

    public Refine RefineMode {
        get { return refineMode; }
        set { refineMode = value; }
    }

    protected static readonly string PrefsKey = "SortSetting";
    protected static readonly string PrefsKeyArtSort = "SortSettingArt";
    protected static readonly string SETTING_SORT_BY_KEY = "SortBy";
    protected static readonly string SETTING_SORT_ORDER_KEY = "SortOrder";
    protected static readonly string SETTING_REFINE_KEY = "Refine";

    protected bool IsArtSort { get; set; }

    protected virtual Dictionary<SortBy, Func<List<Unit>, List<Unit>>> CreateSortActionMap() {
        return new Dictionary<SortBy, Func<List<Unit>, List<Unit>>>() {
        };
    }
    
    /// <summary>
    /// Built lazily on first access through SortActionMap, so a subclass override of
    /// CreateSortActionMap takes effect without any constructor work.
    /// </summary>
    protected Dictionary<SortBy, Func<List<Unit>, List<Unit>>> sortActionMap;
    protected Dictionary<SortBy, Func<List<Unit>, List<Unit>>> SortActionMap {
        get {
            if (sortActionMap == null) {
                sortActionMap = CreateSortActionMap();
            }
            return sortActionMap;
        }
    }

    /// <summary>
    /// The base map is empty, so Sort skips filtering unless a subclass adds entries, for example
    /// RefineUnit or RefineArt.
    /// </summary>
    protected virtual Dictionary<Refine, Func<List<Unit>, List<Unit>>> CreateRefineActionMap() {
        return new Dictionary<Refine, Func<List<Unit>, List<Unit>>>() {
        };
    }

    protected Dictionary<Refine, Func<List<Unit>, List<Unit>>> refineActionMap;
    protected Dictionary<Refine, Func<List<Unit>, List<Unit>>> RefineActionMap {
        get {
            if (refineActionMap == null) {
                refineActionMap = CreateRefineActionMap();
            }
            return refineActionMap;
        }
    }

    protected virtual Dictionary<string, Unit> UnitMap {
        get {
            return SingletonMonoBehaviour<UserService>.Instance.UnitMap;
        }
    }

    protected virtual bool CanRemove {
        get { return false; }
    }

    protected virtual List<List<Unit>> CreateListRows() {
        var result = new List<List<Unit>>();
        return result;
    }

    /// <summary>
    /// Each row comes from CreateListRows and is placed 120 units below the one before it. Items
    /// inside a row sit 120 apart starting at -240, so index 0 is at -240 and index 4 at 240.
    /// Positions come from IndexOf, which returns the first match, so each row and unit should
    /// appear only once in the lists.
    /// </summary>
    protected int PrepareListCore(Transform listTransform) {
        var rowPrefab = (GameObject)Resources.Load("Units/Prefabs/UnitListRow");
        var unitPrefab = (GameObject)Resources.Load("Units/Prefabs/UnitListItem");
        var rows = CreateListRows();

        int unitCount = 0;

        foreach (var rowUnits in rows) {
            int rowNum = rows.IndexOf(rowUnits);
            Vector3 rowOffset = new Vector3(0, -120 * rowNum, 0);
            var row = ListPlateGameObject.Instantiate(rowPrefab, listTransform.gameObject, rowOffset);
            row.name = rowPrefab.name;

            foreach (var unit in rowUnits) {
                int unitNum = rowUnits.IndexOf(unit);
                Vector3 unitOffset = new Vector3(-240 + 120 * unitNum, 0, 0);
                var unitobj = SingletonMonoBehaviour<ObjectPoolService>.Instance.GetGameObject(unitPrefab, row.transform, unitOffset);
                PrepareUnitListItem(unitobj, unit);
                // Dummy units are still laid out and set up, but they are left out of the returned
                // count.
                if (!unit.IsDummy) {
                    unitCount ++;
                }
            }
        }

        return unitCount;
    }

    /// <summary>
    /// Item objects come from the object pool, so the click list is cleared before any handler is
    /// added. Without the clear, handlers bound for an earlier unit would still fire.
    /// </summary>
    protected UnitListItem PrepareUnitListItem(GameObject itemObject, Unit unit) {
        var listItem = itemObject.AddMissingComponent<UnitListItem>();

        listItem.Prepare(unit);
        listItem.SetLabelBySortType(SortMode);
        listItem.gameObject.name = unit.Id.ToString();
        listItem.button.isEnabled = true;
        listItem.button.onClick.Clear();

        // A subclass hook decides whether the item gets the click handler. The base version always
        // returns true.
        bool overlay = ListItemHook(unit, itemObject);
        if (overlay) {
            // The method is looked up by name on this page. Its first parameter is bound to the
            // item object, so the handler can tell which item was tapped.
            var onClickTarget = new EventDelegate(this, "OnUnitClick");
            var onClickParam = onClickTarget.parameters[0];
            onClickParam.obj = itemObject;
            listItem.button.onClick.Add(onClickTarget);
        }

        if (!unit.IsDummy) {
            PrepareLongTap(unit, itemObject);
        }

        return listItem;
    }

    protected virtual bool ListItemHook(Unit unit, GameObject itemObject) {
        return true;
    }
    protected virtual void PrepareLongTap(Unit unit, GameObject itemObject) {}

    protected void AddUnitListItemOverlay(GameObject itemObject, string labelText) {
        UnitListItem listItem = itemObject.GetComponent<UnitListItem>();
        listItem.AddOverlay(labelText);
    }

    protected void RemoveUnitListItemOverlay(GameObject itemObject) {
        UnitListItem listItem = itemObject.GetComponent<UnitListItem>();
        listItem.RemoveOverlay();
    }

    /// <summary>
    /// Filtering runs on the caller's list, and sorting then runs on the filtered result. When
    /// neither map has an entry, the working list stays the copy made first, so Reverse does not
    /// touch the caller's list.
    /// </summary>
    protected List<Unit> Sort(List<Unit> units) {
        var sortedUnits = new List<Unit>(units);
        if (RefineActionMap.ContainsKey(RefineMode)) {
            sortedUnits = RefineActionMap[RefineMode](units);
        }
        if (SortActionMap.ContainsKey(SortMode)) {
            sortedUnits = SortActionMap[SortMode](sortedUnits);
        }
        // OrderBy keeps ties in their input order, so reversing puts tied units in the opposite
        // order too. For example, A and B both at level 5, with A first, come out B then A.
        if (Order == SortOrder.DESC) {
            sortedUnits.Reverse();
        }
        return sortedUnits;
    }

    protected static List<Unit> SortByAttribute(List<Unit> units) {
        return units.OrderBy(unit => unit.Attr.Type).ToList();
    }

    protected static List<Unit> SortByRarity(List<Unit> units) {
        return units.OrderBy(unit => unit.RarityId).ToList();
    }

    /// <summary>
    /// Units in the same realm are ordered by rarity id.
    /// </summary>
    protected static List<Unit> SortByRealm(List<Unit> units) {
        return units.OrderBy(unit => unit.RealmId)
                    .ThenBy(unit => unit.RarityId)
                    .ToList();
    }

    protected static List<Unit> SortByGetDate(List<Unit> units) {
        return units.OrderBy(unit => unit.CreatedAt).ToList();
    }

    protected static List<Unit> SortByType(List<Unit> units) {
        return units.OrderBy(unit => unit.JobType).ToList();
    }

    protected static List<Unit> SortByLevel(List<Unit> units) {
        return units.OrderBy(unit => unit.Level).ToList();
    }

    protected static List<Unit> SortByHp(List<Unit> units) {
        return units.OrderBy(unit => unit.MyPageHp).ToList();
    }

    protected static List<Unit> SortByAttack(List<Unit> units) {
        return units.OrderBy(unit => unit.MyPageAttack).ToList();
    }

    protected static List<Unit> SortBySpeed(List<Unit> units) {
        return units.OrderBy(unit => unit.MyPageSpeed).ToList();
    }
    
    protected static List<Unit> SortByAwake(List<Unit> units) {
        return units.OrderBy(unit => unit.AwakeCount).ToList();
    }

    /// <summary>
    /// Reads through Master and BaseEffect on every unit, so each unit needs both set.
    /// </summary>
    protected static List<Unit> SortByBaseEffect(List<Unit> units) {
        return units.OrderBy(unit => unit.Master.BaseEffect.Id).ToList();
    }

    protected static List<Unit> RefineUnit(List<Unit> units) {
        return units.FindAll(_unit => _unit.IsHuman == true);
    }

    protected static List<Unit> RefineArt(List<Unit> units) {
        return units.FindAll(_unit => _unit.IsHuman == false);
    }

    /// <summary>
    /// Also tells the shared SortPopup which popup prefab to use. The art popup and the normal
    /// popup each pair with their own prefs key.
    /// </summary>
    protected void PrepareSortPrefsKey(bool isArtTransition) {
        IsArtSort = isArtTransition;
        if (isArtTransition) {
            SortPopup.Instance.SortPopupPrefabName = "PopUpArt";
            sortPrefsKey = PrefsKeyArtSort;
        } else {
            SortPopup.Instance.SortPopupPrefabName = "PopUp";
            sortPrefsKey = PrefsKey;
        }
    }

    /// <summary>
    /// Each choice falls back to a default when its button is missing, null or has an unmapped
    /// name. The defaults are Rarity, DESC and All.
    /// </summary>
    protected void SaveSortSettings() {
        SortBy sortBy = CurrentSettingObjectToKey(SETTING_SORT_BY_KEY, sortByNameMap, SortBy.Rarity);
        SortOrder sortOrder = CurrentSettingObjectToKey(SETTING_SORT_ORDER_KEY, sortOrderNameMap, SortOrder.DESC);
        Refine refine = CurrentSettingObjectToKey(SETTING_REFINE_KEY, refineNameMap, Refine.All);

        // Values are written as the enum's int value, not as enum objects.
        var hash = new Dictionary<string, object>() {
            { SETTING_SORT_BY_KEY,   (int)sortBy },
            { SETTING_SORT_ORDER_KEY, (int)sortOrder},
            { SETTING_REFINE_KEY, (int)refine },
        };

        Singleton<PrefsUtil>.Instance.Set(sortPrefsKey, hash);
        Singleton<PrefsUtil>.Instance.Save();
    }

    protected void ResetSortSettings() {
        var hash = new Dictionary<string, object>() {
            { SETTING_SORT_BY_KEY,   2 },//2:Rarity
            { SETTING_SORT_ORDER_KEY, (int)SortOrder.DESC},
            { SETTING_REFINE_KEY, 0 },//0:ALL
        };

        Singleton<PrefsUtil>.Instance.Set(sortPrefsKey, hash);
        Singleton<PrefsUtil>.Instance.Save();
    }

    /// <summary>
    /// Without saved data, both defaults are Rarity and DESC. The art list starts filtered to Art
    /// and the normal list to All.
    /// </summary>
    protected Dictionary<string, GameObject> LoadFromPrefs() {
        var hash = Singleton<PrefsUtil>.Instance.Get(sortPrefsKey) as Dictionary<string, object>;
        if (hash == null ) {
            if (!IsArtSort) {
                hash = new Dictionary<string, object>() {
                    { SETTING_SORT_BY_KEY, SortBy.Rarity },
                    { SETTING_SORT_ORDER_KEY, SortOrder.DESC },
                    { SETTING_REFINE_KEY, Refine.All },
                };
            } else {
                hash = new Dictionary<string, object>() {
                    { SETTING_SORT_BY_KEY, SortBy.Rarity },
                    { SETTING_SORT_ORDER_KEY, SortOrder.DESC },
                    { SETTING_REFINE_KEY, Refine.Art },
                };
            }
        }

        var currentSettings = new Dictionary<string, GameObject>();

        // For example, a stored Rarity becomes the name "3" through the inverted map, and the
        // button named "3" under SortByTransform is chosen.
        string sortByName = CurrentSettingKeyToObjectName(hash, SETTING_SORT_BY_KEY, sortByNameMap, SortBy.Rarity);
        GameObject activeSortBy = SortPopup.Instance.SortByTransform.FindGameObject(sortByName);
        currentSettings.Add(SETTING_SORT_BY_KEY, activeSortBy);

        string sortOrderName = CurrentSettingKeyToObjectName(hash, SETTING_SORT_ORDER_KEY, sortOrderNameMap, SortOrder.DESC);
        // The order button is searched for under the whole popup transform, unlike the other two
        // settings, which use their own child transforms.
        GameObject activeSortOrder = SortPopup.Instance.SortPopupTransform.FindGameObject(sortOrderName);
        currentSettings.Add(SETTING_SORT_ORDER_KEY, activeSortOrder);

        var refineName = string.Empty;
        if (IsArtSort) {
            refineName = CurrentSettingKeyToObjectName(hash, SETTING_REFINE_KEY, refineNameMap, Refine.Art);
        } else {
            refineName = CurrentSettingKeyToObjectName(hash, SETTING_REFINE_KEY, refineNameMap, Refine.All);
        }
        GameObject activeRefine = SortPopup.Instance.RefineTransform.FindGameObject(refineName);
        currentSettings.Add(SETTING_REFINE_KEY, activeRefine);

        return currentSettings;
    }

    /// <summary>
    /// Passing an empty hash means the default always wins, so this returns the button named "Art".
    /// </summary>
    protected GameObject GetRefineNameSettingArt() {
        string refineName = CurrentSettingKeyToObjectName(new Dictionary<string, object>(), SETTING_REFINE_KEY, refineNameMap, Refine.Art);

        return SortPopup.Instance.RefineTransform.FindGameObject(refineName);
    }

    /// <summary>
    /// Reverses the name-to-enum mapping for one setting. The result is the enum for the name of
    /// the selected object, or defaultValue when there is no entry, no object or no known name.
    /// </summary>
    private T CurrentSettingObjectToKey<T>(string settingKey, Dictionary<string, T> nameMap, T defaultValue) {
        if (!currentSetting.ContainsKey(settingKey)) {
            return defaultValue;
        }
        GameObject currentObject = currentSetting[settingKey];
        if (currentObject == null) {
            return defaultValue;
        }
        var currentObjectName = currentObject.name;
        if (!nameMap.ContainsKey(currentObjectName)) {
            return defaultValue;
        }

        return nameMap[currentObjectName];
    }

    private static String CurrentSettingKeyToObjectName<T>(Dictionary<string, object> hash, string settingKey, Dictionary<string, T> nameMap, T defaultValue) {
        T currentObject = defaultValue;
        if (hash.ContainsKey(settingKey)) {
            // A direct cast, so the stored value must unbox to T. Otherwise an
            // InvalidCastException is thrown.
            currentObject = (T)hash[settingKey];
        }

        Dictionary<T, string> hashInv = null;
        // ToDictionary throws on a repeated key, so the values in each name map must be distinct.
        hashInv = nameMap.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
        // A value with no button, such as SortBy.None, resolves to the default's button name
        // instead. The default itself must appear in the map.
        if (!hashInv.ContainsKey(currentObject)) {
            return hashInv[defaultValue];
        }

        return hashInv[currentObject];
    }
}
