/*
 * Turns a server restriction into a type plus a set of allowed integer values, and chooses once,
 * in the constructor, the validator for that type. IsValid then checks whether the matching unit
 * property, such as master id, realm, attribute, job type, rarity or group, is in the set. A type
 * with no validator makes every unit invalid.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;


public class UnitRestriction
{
    public UnitRestriction(API.UnitRestrictionResponse response)
    {
        this.Type = (UnitRestrictionType)response.Type;
        // Cast<int> unboxes each element, so every element must be a boxed int or the cast throws.
        this.Values = new HashSet<int>(response.Values.Cast<int>());
        // Type and Values must be assigned first because the validator reads both, and neither
        // changes after construction.
        this.validateFunc = this.GetValidateFunc();
    }

    public UnitRestrictionType Type { get; private set; }

    public HashSet<int> Values { get; private set; }

    public bool IsValid(Unit unit)
    {
        // With no validator for the type, every unit is rejected.
        if (this.validateFunc == null) return false;
        return this.validateFunc(unit);
    }

    private Func<Unit, bool> GetValidateFunc()
    {
        switch (this.Type)
        {
            case UnitRestrictionType.Unit:
                return ValidateMaster;

            case UnitRestrictionType.Realm:
                return ValidateRealm;

            case UnitRestrictionType.Attribute:
                return ValidateAttribute;

            case UnitRestrictionType.JobType:
                return ValidateJobType;

            case UnitRestrictionType.Rarity:
                return ValidateRarity;

            case UnitRestrictionType.Group:
                return ValidateGroup;

            default:
                return null;
        }
    }

    private bool ValidateMaster(Unit unit)
    {
        return this.Values.Contains(unit.MasterId);
    }

    private bool ValidateRealm(Unit unit)
    {
        return this.Values.Contains(unit.RealmId);
    }

    private bool ValidateAttribute(Unit unit)
    {
        // The enum is compared by its integer value, so Values {1, 3} accepts only attributes
        // whose type is 1 or 3.
        return this.Values.Contains((int)unit.Attr.Type);
    }

    private bool ValidateJobType(Unit unit)
    {
        return this.Values.Contains((int)unit.JobType);
    }

    private bool ValidateRarity(Unit unit)
    {
        return this.Values.Contains(unit.RarityId);
    }

    private bool ValidateGroup(Unit unit)
    {
        return this.Values.Contains(unit.GroupId);
    }

    private Func<Unit, bool> validateFunc;
}
