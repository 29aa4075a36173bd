/*
 * Runs the item selection panel. PrepareCache binds the three buttons and one carousel for each
 * child "Item/1" to "Item/6". PrepareView marks which equipable types the unit's master allows and
 * fills each carousel with a take-off entry followed by that position's enabled items. It also
 * wires the reset and OK buttons. Saving sends DressUpModel's working map to the server, then
 * rebuilds the model from the updated unit before leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DressUpSelect : DressUpController
{
    public UIButton backButton;
    public UIButton resetButton;
    public UIButton okButton;

    public Dictionary<DressupPositionType, DressUpCarousel> dressupCarouselMap;

    /// <summary>
    /// Child names under ClothesList; each gets either its own name or the same name with "Off" as
    /// its sprite.
    /// </summary>
    private List<string> equipableIconNameList = new List<string>()
    {
        "Head1",
        "Head2",
        "Head3",
        "Face1",
        "Face2",
        "Neck",
        "Back",
        "Hip",
    };

    public void PrepareCache()
    {
        backButton = this.transform.Find("Bottom/BackButton/BackButton").GetComponent<UIButton>();
        resetButton = this.transform.Find("Bottom/ResetButton/Button").GetComponent<UIButton>();
        okButton = this.transform.Find("Bottom/OKButton/Button").GetComponent<UIButton>();

        this.dressupCarouselMap = new Dictionary<DressupPositionType, DressUpCarousel>();
        for (var i = 1; i < 7; i++)
        {
            // Children 1 to 5 map to positions 1 to 5 by cast, and child 6 maps to the position
            // with value 99.
            var positionType = (DressupPositionType)((i != 6) ? i : 99);
            var carouselTransform = this.transform.Find(string.Format("Item/{0}", i));
            var carousel = NGUITools.AddMissingComponent<DressUpCarousel>(carouselTransform.gameObject);
            carousel.PrepareCache();
            dressupCarouselMap.Add(positionType, carousel);
        }
    }


    public void PrepareView()
    {
        // convert equipableList to nameList
        var clothesListTransform = this.transform.Find("ClothesList");

        // Maps the master's raw equipable ids through DressupItem.GetIconName so they can be
        // compared with the icon names below.
        var equipableNameList = Unit.Master.EquipableTypes
            .Select(id => (DressupEquipableType)id)
            .Select(equipableType => DressupItem.GetIconName(equipableType))
            .ToList();
        foreach (var name in equipableIconNameList)
        {
            var equipableIcon = clothesListTransform.Find(name).GetComponent<UISprite>();

            var isIncludeList = equipableNameList.Contains(name);
            // A name the master does not list switches to its "Off" sprite, so "Neck" becomes
            // "NeckOff".
            equipableIcon.spriteName = (!isIncludeList) ? string.Format("{0}Off", name) : name;
        }

        foreach (var pair in dressupCarouselMap)
        {
            var positionType = pair.Key;
            var carousel = pair.Value;
            var listItemModels = PrepareListItemModel(positionType);
            carousel.PrepareView(listItemModels);
        }

        // Turns the first tab on each time the view is prepared.
        transform.Find("Tab/Tab1").GetComponent<UIToggle>().value = true;

        // UnsetEquipmentAll runs only after the user confirms the prompt.
        resetButton.SetOnClick(() =>
        {
            var message = "すべてのアイテムをはずしますか？";
            Popup.Instance.Confirm(message)
                .Done(() => {
                    UnsetEquipmentAll();
                });
        });

        okButton.SetOnClick(() =>
        {
            // ここで保存処理
            ExecuteSaveDressup();
        });
    }

    /// <summary>
    /// Passes teardown to each carousel.
    /// </summary>
    public void TeardownView()
    {
        foreach (var pair in dressupCarouselMap)
        {
            var carousel = pair.Value;
            carousel.TeardownView();
        }
    }

    #region PrepareListItemModel
    List<DressUpListItemModel> PrepareListItemModel(DressupPositionType dressupPositionType)
    {
        var items = DressUpModel.DressupItemsByPositionType(dressupPositionType);

        List<DressUpListItemModel> listItemModels = new List<DressUpListItemModel>();

        // The take-off entry always comes first, so the list for a position with no enabled items
        // still holds one entry.
        listItemModels.Add(DressUpListItemModel.TakeOffListItemModel(dressupPositionType));

        foreach (var item in items)
        {
            var model = new DressUpListItemModel(item);
            listItemModels.Add(model);
        }
        return listItemModels;
    }
    #endregion

    #region ExecuteSaveDressup
    /// <summary>
    /// Sends the six working ids. Each of these positions must be a key in equipmentMap, or the
    /// indexer throws before the request is sent.
    /// </summary>
    public void ExecuteSaveDressup()
    {
        var request = new API.SaveDressupRequest();
        request.UserUnitId = Unit.Id;
        request.HeadId = this.DressUpModel.equipmentMap[DressupPositionType.Head];
        request.FaceId = this.DressUpModel.equipmentMap[DressupPositionType.Face];
        request.NeckId = this.DressUpModel.equipmentMap[DressupPositionType.Neck];
        request.BackId = this.DressUpModel.equipmentMap[DressupPositionType.Back];
        request.TailId = this.DressUpModel.equipmentMap[DressupPositionType.Tail];
        request.SkinId = this.DressUpModel.equipmentMap[DressupPositionType.Skin];

        API.Requester.StartWith(request)
            .Done(res =>
            {
                var response = res as API.SaveDressupResponse;
                // このままだと装備してたものが一致しなくなるので、新たにUnitを作り直して設定する
                UserService.Instance.UpdateUnitsFromResponses(response.UpdatedUnits);
                UserService.Instance.UpdateFromResponse(response.Updates);

                // Reads the unit back from UserService after the update rather than reusing Unit.
                var unit = UserService.Instance.UnitMap[Unit.Id];
                // Rebuilding the model makes both maps equal the saved state, so IsEditted is
                // false afterwards.
                this.DressUpModel.Prepare(unit);

                var result = "変更内容を保存しました";
                Popup.Instance.Message(result)
                    .Done(() => {
                        // Leaves the page only after the saved message is dismissed.
                        Page.manager.OnBackTap();
                    });
            });
    }
    #endregion
}
