/*
 * Shows one ticket gacha as a carousel card: its banner, how many matching tickets the player
 * holds and its sale end time. It also opens that gacha's lineup detail page on request. The held
 * ticket is looked up lazily from the player's items by gacha id, so Gacha must be set before
 * Item, HasItem or Executable are read.
 */
using UnityEngine;
using System.Linq;

public class CallTicketCarouselItem : MonoBehaviour
{
    public Gacha Gacha { get; private set; }
    private Item _item;
    public Item Item
    {
        get
        {
            // The first ticket item whose GachaId matches is cached. A miss stays null and is
            // searched for again on the next access.
            if (_item == null)
            {
                _item = SingletonMonoBehaviour<UserService>.Instance.ItemMap.Values.FirstOrDefault(item =>
                {
                    return
                        item.ItemType == ItemType.GachaTicket &&
                        ((GachaTicket)item).GachaId == this.Gacha.Id;
                });
            }
            return _item;
        }
    }
    public bool HasItem { get { return this.Item != null; } }

    /// <summary>
    /// True only when the held tickets cover the cost; for example, 3 tickets against a cost of 5
    /// gives false.
    /// </summary>
    public bool Executable { get { return HasItem && this.Item.Count >= this.Gacha.Cost; } }

    public void Prepare(Gacha gacha)
    {
        var itemTransform = transform.Find("Item");

        var bg = itemTransform.FindComponent<UI2DSprite>("BG");
        bg.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(gacha.Interface.BannerPath);

        // Gacha is set before the count is read, because HasItem goes through the Item lookup,
        // which compares against Gacha.Id.
        Gacha = gacha;

        var countLabel = transform.FindComponent<UILabel>("Item/Number");
        var count = 0;
        if (HasItem)
        {
            count = Item.Count;
        }
        countLabel.text = string.Format("× {0}", count.ToString("N0"));

        var sale = itemTransform.Find("Sale");
        if (gacha.HasEndAt)
        {
            sale.gameObject.SetActive(true);
            sale.FindComponent<UILabel>("Label").text = gacha.EndAt.ToString("M月d日 H時m分まで");
        }
        else
        {
            sale.gameObject.SetActive(false);
        }

        var lineupButton = itemTransform.FindComponent<UIButton>("Lineup");
        lineupButton.SetOnClick(() => OnClickLineupButton());
    }

    private void OnClickLineupButton()
    {

        var request = new API.GachaDetailRequest();
        request.Id = Gacha.Id;
        API.Requester.StartWith(request)
            .Done((API.Response res) =>
            {
                // The current page is pushed onto the stack and torn down before the detail page
                // is built in the L2 layer.
                Page.stack.Push(Page.current);
                Page.current.Teardown();

                var anchor = new Page.Anchor(0, 0, 0, 0);
                var t = Page.PreparePrefab("Scout/Prefabs", "CallDetailPanel", Page.manager.L2Object, anchor);
                var page = t.GetComponent<CallDetailPage>();
                page.Prepare(res as API.GachaDetailResponse);
            });
    }
}
