using Promises;
using UnityEngine;

/// <summary>
/// クエスト後、助っ人にフレンド申請するか尋ねるポップアップ
/// 申請するで解決、しないで棄却
/// </summary>
public class FriendApplicationPopup : MonoBehaviour
{
    private static FriendApplicationPopup instance;

    private Deferred deferred;

    public static FriendApplicationPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.Find("L5").transform.Find("FriendApplicationPopUp").gameObject.AddMissingComponent<FriendApplicationPopup>();
            }
            return instance;
        }
    }

    private Transform PopupTransform
    {
        get { return transform.Find("PopUp"); }
    }

    /// <summary>
    /// 申請相手を表示する
    /// </summary>
    public void Prepare(Companion companion)
    {
        var popupTransform = PopupTransform;
        popupTransform.Find("Title").GetComponent<UILabel>().text = "フレンド申請";
        popupTransform.Find("Name").GetComponent<UILabel>().text = companion.Name;
        popupTransform.Find("Rank").GetComponent<UILabel>().text = string.Format("Rank {0}", companion.Rank);
        popupTransform.Find("Message").GetComponent<UILabel>().text = string.Format("{0}にフレンド申請しますか？", companion.Name);
    }

    public Promise Open()
    {
        deferred = new Deferred();
        PopupTransform.Find("OKButton").GetComponent<UIButton>().SetOnClick(OnOKClick);
        PopupTransform.Find("CancelButton").GetComponent<UIButton>().SetOnClick(OnCancelClick);
        gameObject.SetActive(true);
        return deferred;
    }

    public void OnOKClick()
    {
        Close(true);
    }

    public void OnCancelClick()
    {
        Close(false);
    }

    private void Close(bool apply)
    {
        gameObject.SetActive(false);
        var current = deferred;
        deferred = null;
        if (current == null)
        {
            return;
        }
        if (apply)
        {
            current.Resolve();
        }
        else
        {
            current.Reject();
        }
    }
}
