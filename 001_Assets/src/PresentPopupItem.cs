/*
 * Fills one present list entry with its name and count, message, date and item icon, and forwards
 * clicks on its receive button to the owning PresentPopup. Child components are looked up by path
 * on first use and cached in their fields.
 */
using System;
using API;
using UniRx;
using UnityEngine;

public class PresentPopupItem : MonoBehaviour
{
    UILabel titleLabel;
    UILabel detailLabel;
    UILabel dateLabel;
    UI2DSprite iconSprite;
    ItemIconPart iconPart;

    bool isPrepared;
    Present present;
    PresentPopup parent;

    UILabel TitleLabel
    {
        get
        {
            return titleLabel ?? (titleLabel = this.transform.Find("TitleLabel").GetComponent<UILabel>());
        }
    }

    UILabel DetailLabel
    {
        get
        {
            return detailLabel ?? (detailLabel = this.transform.Find("DetailLabel").GetComponent<UILabel>());
        }
    }

    UILabel DateLabel
    {
        get
        {
            return dateLabel ?? (dateLabel = this.transform.Find("DateLabel").GetComponent<UILabel>());
        }
    }

    UI2DSprite IconSprite
    {
        get
        {
            return iconSprite ?? (iconSprite = this.transform.Find("IconBG/Sprite").GetComponent<UI2DSprite>());
        }
    }

    public ItemIconPart IconPart
    {
        get
        {
            if (iconPart == null)
            {
                // The icon is the instance held by the PrefabAnchor on the Icon child, fetched
                // once and then cached.
                var prefabAnchor = this.transform.FindComponent<PrefabAnchor>("Icon");
                iconPart = prefabAnchor.GetInstance<ItemIconPart>();
            }
            return iconPart;
        }
    }

    public void Prepare(PresentPopup parent, Present present, bool isPresentMode)
    {
        this.present = present;
        this.parent = parent;

        TitleLabel.text = string.Format("{0} x {1}", present.Name, StringExtensions.NumberWithDelimiter(present.Count));
        DetailLabel.text = present.Message;
        UILabelTool.Wrap(DetailLabel);
        DateLabel.text = present.ReceivedDate;
        IconPart.Prepare((ItemType)present.ItemTypeId, present.ChildMasterId, present.Params);

        var receiveButton = this.transform.Find("Button").GetComponent<UIButton>();
        // The receive button is shown only in present mode; history entries display without it.
        receiveButton.gameObject.SetActive(isPresentMode);
        // Subscribes only on the first Prepare, so repeated calls do not stack click handlers. The
        // handler reads the present and parent fields at click time, so it uses the values from
        // the latest Prepare.
        if (!isPrepared)
        {
            receiveButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    this.parent.OnReceiveClick(this.present);
                })
                .AddTo(this);

            NGUITools.AddMissingComponent<SoundEffectComponent>(receiveButton.gameObject).AddMissingEvent();

            isPrepared = true;
        }

    }
}
