/*
 * A friend search page that shows the player's own number, lets it be copied, and takes a friend
 * ID to look up. The search button is disabled during Prepare, and OnInputChanged enables it only
 * for an eight-character entry. OnSearchClick sends a search request, and only on a response does
 * it push this page, tear down the current one and open a player information page with the result.
 */
using UnityEngine;
using System;

public class FriendSearchPage : Page
{
    public override void Prepare()
    {
        SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
        UseSubHeader ("フレンド検索");
        UseBackground("MyPage/Common");
        PrepareAssetBundle().Done(() => {
            PreparePart();
            PrepareNumber();
            // The button starts disabled because the input is cleared during PrepareNumber; it is
            // enabled later only by OnInputChanged.
            PrepareSearchButton();
            Prepared();
            Enable();
            SlideInAll().Done(() => {
                SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
            });
        });
    }

    public override void Teardown()
    {
        SlideOutAll().Done(() => {
            Disable();
        });
    }

    private void PreparePart()
    {
        var slideObject = transform.Find("Tween").gameObject;
        AddPart(slideObject,
            transform.TransformPoint(new Vector3(1000, 0, 0)),
            transform.TransformPoint(Vector3.zero));
    }

    private void PrepareNumber()
    {
        var status = SingletonMonoBehaviour<UserService>.Instance.Player;

        var playerIdObject = transform.Find("Tween/Text/UserID/Number");
        playerIdObject.GetComponent<UILabel>().text = status.Number.ToString();

        var friendIdObject = transform.Find("Tween/Text/FriendID");
        var inputObject = friendIdObject.Find("BG");
        var inputComp = inputObject.GetComponent<UIInput>();
        // The input is cleared so an ID typed earlier is not carried over, and the label is reset
        // to its prompt text.
        inputComp.value = String.Empty;

        var inputLabeObject = friendIdObject.Find("BG/Number");
        var labelComp = inputLabeObject.GetComponent<UILabel>();
        labelComp.text = "友達のIDを入力してフレンド登録しよう！";
    }

    public void OnSearchClick()
    {
        var friendIdObject = transform.Find("Tween/Text/FriendID/BG/Number");
        var requester = new API.Requester();

        var search = new API.SearchPlayerRequest();

        // The ID sent is read from the label's displayed text, not from the UIInput value.
        search.Number = friendIdObject.GetComponent<UILabel>().text;
        // Navigation happens inside Done, so this page stays on screen until a response arrives.
        requester.Add(search)
            .Done(res => {
                var search_response = (API.SearchPlayerResponse)res;
                stack.Push(this);
                current.Teardown();

                var data = new PlayerDetail(search_response.PlayerDetail);
                var offset = new Anchor(0, 193, 0, -193);

                var obj = PreparePrefab("OtherMenu/Prefabs/Friend",
                    "PlayerInformationPanel",
                    manager.L2Object,
                    offset,
                    false);
                var page = obj.GetComponent<PlayerInformationPage>();
                // This page is passed along with the player data, so the information page gets a
                // reference to the search page that opened it.
                page.Prepare(data, this);
            });
        // The request is added and its handler attached before Start is called.
        requester.Start();
     }

    private void PrepareSearchButton()
    {
        var searchObject = transform.Find("Tween/Search");
        searchObject.GetComponent<UIButton>().isEnabled = false;
    }

    public void OnCopyClick()
    {
        var no = transform.Find("Tween/Text/UserID/Number");
        // Copies the player's own number, which PrepareNumber wrote into this label.
        ClipBoardTools.ClipBoard = no.GetComponent<UILabel>().text;
    }

    public void OnInputChanged()
    {
        var friendIdObject = transform.Find("Tween/Text/FriendID/BG/Number");
        var str = friendIdObject.GetComponent<UILabel>().text;

        var searchObject = transform.Find("Tween/Search");

        // Only a length of exactly 8 enables the button; for example, 7 or 9 characters keep it
        // disabled. Length counts characters of any kind, not only digits.
        if (str.Length == 8)
        {
            searchObject.GetComponent<UIButton>().isEnabled = true;
        }
        else
        {
            searchObject.GetComponent<UIButton>().isEnabled = false;
        }
    }
}
