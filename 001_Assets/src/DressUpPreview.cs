/*
 * Drives the character preview: an actor of the unit and six per-position icon slots. PrepareCache
 * binds each slot under Category to a position. PrepareView creates the actor and shows the unit's
 * current items. UpdateMotion copies DressUpModel's part textures onto the actor. PrepareMotion
 * must run before UpdateMotion or TeardownMotion, since both read the actor.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class DressUpPreview : DressUpController
{
    private Transform unitTransform;
    /// <summary>
    /// Tail is bound to the "Hip" child and Skin to "Set", so child names and position names differ
    /// there.
    /// </summary>
    private Dictionary<DressupPositionType, DressUpPreviewItem> dressUpPreviewMap;
    private UIActor unitMotion;

    public void PrepareCache()
    {
        unitTransform = this.transform.Find("Unit");
        dressUpPreviewMap = new Dictionary<DressupPositionType, DressUpPreviewItem>();

        var categoryTransform = this.transform.Find("Category");

        // AddMissingComponent reuses an existing DressUpPreviewItem or adds one, so repeated calls
        // do not stack components.
        var head = NGUITools.AddMissingComponent<DressUpPreviewItem>(categoryTransform.Find("Head").gameObject);
        dressUpPreviewMap.Add(DressupPositionType.Head, head);
        head.PrepareCache(DressupPositionType.Head);

        var face = NGUITools.AddMissingComponent<DressUpPreviewItem>(categoryTransform.Find("Face").gameObject);
        dressUpPreviewMap.Add(DressupPositionType.Face, face);
        face.PrepareCache(DressupPositionType.Face);

        var neck = NGUITools.AddMissingComponent<DressUpPreviewItem>(categoryTransform.Find("Neck").gameObject);
        dressUpPreviewMap.Add(DressupPositionType.Neck, neck);
        neck.PrepareCache(DressupPositionType.Neck);

        var back = NGUITools.AddMissingComponent<DressUpPreviewItem>(categoryTransform.Find("Back").gameObject);
        dressUpPreviewMap.Add(DressupPositionType.Back, back);
        back.PrepareCache(DressupPositionType.Back);

        var tail = NGUITools.AddMissingComponent<DressUpPreviewItem>(categoryTransform.Find("Hip").gameObject);
        dressUpPreviewMap.Add(DressupPositionType.Tail, tail);
        tail.PrepareCache(DressupPositionType.Tail);

        var skin = NGUITools.AddMissingComponent<DressUpPreviewItem>(categoryTransform.Find("Set").gameObject);
        dressUpPreviewMap.Add(DressupPositionType.Skin, skin);
        skin.PrepareCache(DressupPositionType.Skin);
    }

    public void PrepareView()
    {
        PrepareMotion(Unit);
        foreach (var pair in dressUpPreviewMap)
        {
            var positionType = pair.Key;
            var view = pair.Value;

            // Reads ids from Unit rather than DressUpModel, so the slots show the unit's stored
            // loadout. A null item hides that slot's icon.
            var itemId = Unit.DressupItemIdByPosition(positionType);
            var item = DressupItem.FindBy(itemId);
            view.PrepareView();
            view.SetItem(item);
        }
    }

    public void PrepareMotion(Unit unit)
    {
        unitMotion = UIActorService.Instance.Create(unit, unitTransform.gameObject);
        // Scales the actor container to 1.4 on every axis.
        unitMotion.ContainerScale = new Vector3(1.4f, 1.4f, 1.4f);
        unitMotion.Animation.MyPageIdle();
    }

    public void TeardownMotion()
    {
        // Destroys the actor at once rather than at frame end, then clears the field.
        UnityEngine.Object.DestroyImmediate(this.unitMotion.gameObject);
        this.unitMotion = null;
    }

    #region カスタマイズ
    /// <summary>
    /// Returns null for a position with no slot; SetItem below checks for that case in the same
    /// way.
    /// </summary>
    public DressUpPreviewItem FindPreviewItem(DressupPositionType positionType)
    {
        if (dressUpPreviewMap.ContainsKey(positionType))
        {
            return dressUpPreviewMap[positionType];
        }
        else
        {
            return null;
        }
    }

    public void SetItem(DressupPositionType positionType, DressupItem item)
    {
        if (!dressUpPreviewMap.ContainsKey(positionType)) { return; }

        var view = dressUpPreviewMap[positionType];
        view.SetItem(item);
    }

    /// <summary>
    /// Resyncs every slot from DressUpModel. A slot with a texture is attached to the actor's
    /// helper by part name, and a slot without one is detached, so removed items disappear as well.
    /// </summary>
    public void UpdateMotion()
    {
        var dressupHelper = unitMotion.Animation.DressupHelper;
        foreach (var content in DressUpModel.dressupContentList)
        {
            if (content.texture != null)
            {
                dressupHelper.AttachItem(content.partsName, content.texture);
            }
            else
            {
                dressupHelper.DetachItem(content.partsName);
            }
        }
    }
    #endregion
}
