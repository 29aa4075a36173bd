/*
 * Tracks a unit's dress-up state while it is being edited. Prepare copies the unit's
 * position-to-item-id map twice, keeping one copy as the saved state and one as the working state.
 * It also builds named part slots whose textures mirror the working state. SetEquipment and
 * UnsetEquipment write the working map and refresh the affected slots. IsEditted compares the two
 * maps, and the query methods filter the enabled item list.
 */
using System.Collections.Generic;
using System.Linq;

public class DressUpModel
{
    /// <summary>
    /// Id written into the working map when a position is emptied.
    /// </summary>
    public static readonly int EMPTY_ID = 0;
    /// <summary>
    /// Saved loadout as it was at Prepare; only Prepare assigns it, and IsEditted and the list's
    /// counts compare against it.
    /// </summary>
    public Dictionary<DressupPositionType, int> beforeEquipmentMap;
    /// <summary>
    /// Working loadout that edits change and the save request sends.
    /// </summary>
    public Dictionary<DressupPositionType, int> equipmentMap;
    /// <summary>
    /// One slot per rig part name; a null texture means the part is detached when the preview
    /// syncs.
    /// </summary>
    public List<DressupContent> dressupContentList;

    /// <summary>
    /// The dictionary indexer throws if the item's position is not a key, so this needs the unit's
    /// map to hold every position an item can use.
    /// </summary>
    public bool IsBeforeEquipped(DressupItem item)
    {
        return beforeEquipmentMap[item.PositionType] == item.Id;
    }

    public bool IsEquipped(DressupItem item)
    {
        return equipmentMap[item.PositionType] == item.Id;
    }

    #region Yield

    /// <summary>
    /// True when any saved position now holds a different id, for example Head saved as 12 and now
    /// EMPTY_ID. Keys present only in equipmentMap are not compared.
    /// </summary>
    public bool IsEditted
    {
        get
        {
            var isEditted = false;
            foreach (var keyValue in beforeEquipmentMap)
            {
                var positionType = keyValue.Key;
                if (beforeEquipmentMap[positionType] != equipmentMap[positionType])
                {
                    isEditted = true;
                }
            }
            return isEditted;
        }
    }

    public IEnumerable<DressupItem> DressupItemsByPositionType(DressupPositionType positionType)
    {
        // Filters the enabled items lazily, so the result reflects DressupItem.Enables at the time
        // it is enumerated.
        return UniLinq.Enumerable.Where(DressupItem.Enables, item => item.PositionType == positionType);
    }

    public IEnumerable<DressupItem> DressupItemsByEquipableType(DressupEquipableType equipableType)
    {
        return UniLinq.Enumerable.Where(DressupItem.Enables, item => item.EquipableType == equipableType);
    }

    #endregion

    #region Prepare
    public void Prepare(Unit unit)
    {
        // Copying the map keeps edits to equipmentMap from changing unit.DressupMap or the saved
        // snapshot.
        beforeEquipmentMap = new Dictionary<DressupPositionType, int>(unit.DressupMap);
        equipmentMap = new Dictionary<DressupPositionType, int>(unit.DressupMap);

        // Rebuilding the slots on each Prepare drops textures left from earlier edits, so every
        // slot starts empty.
        dressupContentList = new List<DressupContent>()
            {
                new DressupContent("parts:p_full", null),
                new DressupContent("parts:p_mask", null),
                new DressupContent("parts:p_hat", null),
                new DressupContent("parts:p_head", null),
                new DressupContent("parts:p_headL", null),
                new DressupContent("parts:p_headR", null),
                new DressupContent("parts:p_neck", null),
                new DressupContent("parts:p_back", null),
                new DressupContent("parts:p_tail", null),
             };

        // Ids that FindBy does not resolve are skipped, and their slots stay empty.
        foreach (var id in equipmentMap.Values)
        {
            var item = DressupItem.FindBy(id);
            if (item != null)
            {
                UpdateDressupContent(item);
            }
        }
    }
    #endregion

    #region SetEquipment
    // 装備登録
    public void SetEquipment(DressupItem item)
    {
        // Positions missing from the map are ignored rather than added.
        if (!equipmentMap.ContainsKey(item.PositionType)) { return; }

        equipmentMap[item.PositionType] = item.Id;
        UpdateDressupContent(item);
    }

    /// <summary>
    /// Clears every slot of the item's position before filling one. Equipping a HeadBand empties
    /// p_hat, p_headL and p_headR as well, then loads p_head. Equipable types not listed leave the
    /// position cleared.
    /// </summary>
    public void UpdateDressupContent(DressupItem item)
    {
        UnsetDressupContent(item.PositionType);

        switch (item.EquipableType)
        {
            case DressupEquipableType.HeadHat:
                SetTexture("parts:p_hat", item);
                break;
            case DressupEquipableType.HeadBand:
                SetTexture("parts:p_head", item);
                break;
            case DressupEquipableType.HeadSide:
                SetTexture("parts:p_headR", item);
                break;
            // Glasses and masks share the p_mask slot.
            case DressupEquipableType.FaceGlass:
                SetTexture("parts:p_mask", item);
                break;
            case DressupEquipableType.FaceMask:
                SetTexture("parts:p_mask", item);
                break;
            case DressupEquipableType.Neck:
                SetTexture("parts:p_neck", item);
                break;
            case DressupEquipableType.Back:
                SetTexture("parts:p_back", item);
                break;
            case DressupEquipableType.Tail:
                SetTexture("parts:p_tail", item);
                break;
        }
    }
    #endregion

    #region UnsetEquipment
    /// <summary>
    /// Face also clears p_full. Positions without a case, such as Skin, change no slot.
    /// </summary>
    public void UnsetDressupContent(DressupPositionType positionType)
    {
        switch (positionType)
        {
            case DressupPositionType.Head:
                SetTexture("parts:p_head", null);
                SetTexture("parts:p_headL", null);
                SetTexture("parts:p_headR", null);
                SetTexture("parts:p_hat", null);
                break;
            case DressupPositionType.Face:
                SetTexture("parts:p_mask", null);
                SetTexture("parts:p_full", null);
                break;
            case DressupPositionType.Neck:
                SetTexture("parts:p_neck", null);
                break;
            case DressupPositionType.Back:
                SetTexture("parts:p_back", null);
                break;
            case DressupPositionType.Tail:
                SetTexture("parts:p_tail", null);
                break;
        }
    }

    public void SetTexture(string partsName, DressupItem item)
    {
        // A part name with no slot finds nothing, and the call does nothing.
        var content = dressupContentList.Find(content0 => content0.partsName == partsName);
        if (content != null)
        {
            if (item == null)
            {
                content.texture = null;
            }
            else
            {
                // The texture is loaded from the item's PartsPath through ResourceService.
                content.texture = ResourceService.Instance.Load<UnityEngine.Texture2D>(item.PartsPath);
            }
        }
    }

    public void UnsetEquipment(DressupPositionType positionType)
    {
        // As in SetEquipment, positions not in the map are ignored.
        if (!equipmentMap.ContainsKey(positionType)) { return; }
        UnsetDressupContent(positionType);
        equipmentMap[positionType] = EMPTY_ID;
    }
    #endregion

    #region FindEquipment
    /// <summary>
    /// Returns null for a position not in the map. Otherwise it returns whatever FindBy gives for
    /// the stored id, including for EMPTY_ID.
    /// </summary>
    public DressupItem FindEquipment(DressupPositionType positionType)
    {
        if (!equipmentMap.ContainsKey(positionType)) return null;

        var id = equipmentMap[positionType];
        return DressupItem.FindBy(id);
    }
    #endregion
}
