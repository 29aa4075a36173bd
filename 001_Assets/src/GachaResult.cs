/*
 * Wraps one drawn result. The ball type picks between the unit and item parts of the response. For
 * units, ResultStatus 2 or 3 marks an awaking and 1 or 3 marks a new one, so status 3 is both.
 */
using System.Collections.Generic;

using API;

using UnityEngine;

public class GachaResult {
    public enum BallType {
        Unit = 1,
        Item = 2,
    }

    public GachaResult(GachaResultResponse response) {
        Response = response;
    }

    public GachaResultResponse Response { get; private set; }

    public bool IsUnit {
        get { return Response.BallType == (int)BallType.Unit; }
    }

    /// <summary>
    /// IsItem compares against Item, but the other members branch on IsUnit alone, so any ball type
    /// other than Unit takes their item branch.
    /// </summary>
    public bool IsItem {
        get { return Response.BallType == (int)BallType.Item; }
    }

    /// <summary>
    /// Items never awake. For units only status 2 or 3 counts.
    /// </summary>
    public bool WillAwake {
        get {
            if (IsUnit) {
                return Response.UnitGachaResult.ResultStatus == 2
                    || Response.UnitGachaResult.ResultStatus == 3;
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Units are new on status 1 or 3. Items use the response's IsFirstGet flag.
    /// </summary>
    public bool IsNew {
        get {
            if (IsUnit) {
                return Response.UnitGachaResult.ResultStatus == 1
                    || Response.UnitGachaResult.ResultStatus == 3;
            } else {
                return Response.ItemGachaResult.IsFirstGet;
            }
        }
    }

    public int MasterId {
        get {
            if (IsUnit) {
                return Response.UnitGachaResult.MasterId;
            } else {
                return Response.ItemGachaResult.Id;
            }
        }
    }

    public int RarityId {
        get {
            if (IsUnit) {
                return Response.UnitGachaResult.RarityId;
            } else {
                return Response.ItemGachaResult.RarityId;
            }
        }
    }

    /// <summary>
    /// Null for units. For items, the sprite is looked up from the item master's type, child id and
    /// params.
    /// </summary>
    public Sprite ItemSprite {
        get {
            if (IsUnit) {
                return null;
            }

            var master = Response.ItemGachaResult.ItemMaster;
            return Item.FindSprite((ItemType)master.TypeId, master.ChildMasterId, master.Params);
        }
    }

    /// <summary>
    /// One GachaResult per response, in the same order.
    /// </summary>
    public static List<GachaResult> CreateFromResponses(List<GachaResultResponse> responses) {
        var list = new List<GachaResult>();
        foreach (var response in responses) {
            var gachaResult = new GachaResult(response);
            list.Add(gachaResult);
        }
        return list;
    }
}
