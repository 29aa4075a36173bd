/*
 * Item for exceeding a unit's limit, restricted to units of its rarity and optionally to one
 * group, realm or attribute. The constructor copies the optional conditions into ConditionMap.
 * FilterUnitList takes the user's units and narrows them by rarity, then by each condition present
 * in that map.
 */
using System.Collections.Generic;
using UniLinq;

public class UnitExceedLimitItem : Item
{
    public int RarityId { get; private set; }
    public Dictionary<string, int> ConditionMap { get; private set; }

    public static readonly string GROUP_CONDITION_KEY     = "group_id";
    public static readonly string REALM_CONDITION_KEY     = "realm_id";
    public static readonly string ATTRIBUTE_CONDITION_KEY = "attribute_id";
    public bool HasGroupCondition
    {
        get { return ConditionMap.ContainsKey(GROUP_CONDITION_KEY); }
    }
    public bool HasRealmCondition
    {
        get { return ConditionMap.ContainsKey(REALM_CONDITION_KEY); }
    }
    public bool HasAttributeCondition
    {
        get { return ConditionMap.ContainsKey(ATTRIBUTE_CONDITION_KEY); }
    }

    public UnitExceedLimitItem(int id, Dictionary<string, object> parameters) : base(ItemType.UnitExceedLimitItem, id, 1, string.Empty)
    {
        RarityId = (int)parameters["rarity_id"];
        ItemType = ItemType.UnitExceedLimitItem;
        var conditions = (Dictionary<string, object>)parameters["conditions"];
        ConditionMap = new Dictionary<string, int>();
        // "conditions" must be present and every value must be a boxed int, or the cast throws.
        conditions.ForEach(parameter => ConditionMap.Add(parameter.Key, (int)parameter.Value));
    }

    public List<Unit> FilterUnitList()
    {
        // The filters are chained lazily and run only at ToList, so the conditions combine as AND.
        // For example, group 2 plus attribute 1 keeps units of this rarity in group 2 with
        // attribute 1, and an empty map keeps every unit of this rarity.
        IEnumerable<Unit> units = SingletonMonoBehaviour<UserService>.Instance.UnitMap.Values.Where(_unit => _unit.RarityId == RarityId);

        if (HasGroupCondition)
        {
            // The value is read into a local so the deferred filter compares against a fixed id
            // rather than looking up the map again.
            int groupId = ConditionMap[GROUP_CONDITION_KEY];
            units = units.Where(_unit => _unit.GroupId == groupId);
        }

        if (HasRealmCondition)
        {
            int realmId = ConditionMap[REALM_CONDITION_KEY];
            units = units.Where(_unit => _unit.RealmId == realmId);
        }

        if (HasAttributeCondition)
        {
            int attributeId = ConditionMap[ATTRIBUTE_CONDITION_KEY];
            units = units.Where(_unit => (int)_unit.Attr.Type == attributeId);
        }

        return units.ToList();
    }
}
