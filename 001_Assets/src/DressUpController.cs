/*
 * Shared base for the dress-up components. It gives access to the dress-up page, found once by
 * scene path and cached in a static field that Initialize clears. It also holds the equip and
 * unequip rules. SetEquipment asks for confirmation before a skin replaces worn parts, or a part
 * replaces a worn skin, then defers to SetEquipmentCore. SetEquipmentCore and UnsetEquipment keep
 * the unit's DressupMap, DressUpModel, the preview and the matching carousel list item in step.
 */
using System.Linq;
using UnityEngine;

public class DressUpController : MonoBehaviour
{
    static UnitDressUpPage unitDressUpPage;

    public UnitDressUpPage UnitDressUpPage
    {
        get
        {
            // The static cache is shared by every instance; after Initialize sets it to null, the
            // next access searches "L2/ChangeOfClothesPanel" again.
            return unitDressUpPage ?? (unitDressUpPage = GameObject.Find("L2").transform.Find("ChangeOfClothesPanel").GetComponent<UnitDressUpPage>());
        }
    }

    public Unit Unit
    {
        get { return this.UnitDressUpPage.Unit; }
    }

    public DressUpModel DressUpModel
    {
        get { return this.UnitDressUpPage.DressUpModel; }
    }

    public DressUpPreview DressUpPreview
    {
        get { return this.UnitDressUpPage.DressUpPreview; }
    }

    public DressUpSelect DressUpSelect
    {
        get { return this.UnitDressUpPage.DressUpSelect; }
    }

    public static void Initialize()
    {
        unitDressUpPage = null;
    }

    public void SetEquipment(DressupItem item)
    {
        // Counts the positions in the model that hold a non-zero item id.
        var selectedCount = this.DressUpModel.equipmentMap.Values.Where(_item => _item != 0).ToList().Count;
        //すでにセットで着用してて、着せ替えセットを着用しようとした場合
        if (selectedCount > 0 && item.IsSkin) {
            // Confirming runs SetEquipmentCore, which removes all parts when a skin is equipped;
            // cancelling changes nothing.
            Popup.Instance.Confirm("着せ替えセットをつけると、全ての着せ替えパーツが外れます。よろしいですか？").Done(() =>
            {
                this.SetEquipmentCore(item);
            }).Fail(() =>
            {
                //NOP
            });
            return;
        } 
        //セットアイテム装着済みで、さらに着せ替えアイテムを変更しようとした場合
        else if (Unit.IsSkinEquipped && !item.IsSkin) {
            Popup.Instance.Confirm("着せ替えパーツをつけると、着せ替えセットが外れます。よろしいですか？").Done(() =>
            {
                // The skin is removed before the part is applied, so Unit.DressupMap no longer
                // holds a skin id when the part is set.
                UnsetEquipment(DressupPositionType.Skin);
                this.SetEquipmentCore(item);
            }).Fail(() =>
            {
                //NOP
            });
            return;
        }

        SetEquipmentCore(item);
    }

    public void SetEquipmentCore(DressupItem item){
        //既に装備が装着されていた場合には外す処理もしておく
        this.UnsetEquipment(item.PositionType);

        //着せ替えセットの場合は特殊処理が入る
        if (item.IsSkin) {
            // A skin clears every position, then writes its id into the unit's map and rebuilds
            // the preview motion so the preview shows the skin.
            this.UnsetEquipmentAll();
            this.Unit.DressupMap[DressupPositionType.Skin] = item.Id;
            this.DressUpPreview.TeardownMotion();
            this.DressUpPreview.PrepareMotion(this.Unit);
        }

        //"サーバへの送信前提"の"あくまで着ているように見せているだけ"の状態にしておく
        DressUpModel.SetEquipment(item);

        //着せ替えプレビュー画面に表示されている着せ替えのgameObjectをcomponentを通して更新する
        this.DressUpPreview.SetItem(item.PositionType, item);
        this.DressUpPreview.UpdateMotion();

        //変更した着せ替えoffの項目が表示されていたら、色を変える
        var listitem = this.FindListItem(item.PositionType, item.Id);
        if (listitem != null)
        {
            listitem.UpdateView();
        }
    }

    public void UnsetEquipment(DressupPositionType takeOffPosition)
    {
        //重複着用している場合には、別の着せ替えオフの処理をしておく
        var takeOffItem = this.DressUpModel.FindEquipment(takeOffPosition);
        // Only the removal of a skin that the unit currently wears resets the unit's skin id and
        // rebuilds the motion; removing an ordinary part skips this.
        if (takeOffItem != null && (takeOffItem.IsSkin && this.Unit.IsSkinEquipped)) {
            this.Unit.DressupMap[DressupPositionType.Skin] = DressUpModel.EMPTY_ID;
            this.DressUpPreview.TeardownMotion();
            this.DressUpPreview.PrepareMotion(this.Unit);
        }

        //サーバへの送信前提となる、着せ替えを見た目のみで着用するモデルからを削除する
        this.DressUpModel.UnsetEquipment(takeOffPosition);

        //着せ替えプレビュー画面に表示されている着せ替えのgameObjectをcomponentを通して更新する
        this.DressUpPreview.SetItem(takeOffPosition, null);
        this.DressUpPreview.UpdateMotion();

        // The list item for the removed id is refreshed so its look shows it is no longer worn.
        if (takeOffItem != null)
        {
            var listItem = this.FindListItem(takeOffPosition, takeOffItem.Id);
            if (listItem != null)
            {
                listItem.UpdateView();
            }
        }
    }

    public void UnsetEquipmentAll(){
        // Calls UnsetEquipment for each key in the model's equipmentMap, copying the keys to an
        // array on every iteration.
        for (var i = 0; i < this.DressUpModel.equipmentMap.Count; i++) {
            var positionType = this.DressUpModel.equipmentMap.Keys.ToArray()[i];
            this.UnsetEquipment(positionType);
        }
    }

    public DressUpListItem FindListItem(DressupPositionType positionType, int itemId)
    {
        // Returns null for positions that have no carousel.
        if(!this.DressUpSelect.dressupCarouselMap.ContainsKey(positionType))
        {
            return null;
        }
        var carousel = this.DressUpSelect.dressupCarouselMap[positionType];

        // Take-off entries are skipped, and FirstOrDefault returns null when no item has a
        // matching entity id.
        return carousel.cachedListItems
                .Where(_item => !_item.listItemModel.IsTakeOff)
                .FirstOrDefault(_item => _item.listItemModel.Entity.Id == itemId);
    }
}
