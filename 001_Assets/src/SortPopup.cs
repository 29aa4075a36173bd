using UnityEngine;

/// <summary>
/// 一覧の並び替えポップアップ(マイページのL5に置かれる)
/// 一覧ごとにプレハブ(SortPopupPrefabName)を切り替えて使う
/// 並び順・並び替えの基準・絞り込み・リーダー/助っ人のボタンとOK/キャンセルを持つ
/// </summary>
public class SortPopup : MonoBehaviour
{
    private const string PREFAB_PATH = "Units/Prefabs/SortPopup/";

    private static SortPopup instance;

    private GameObject popupObject;
    private string loadedPrefabName;

    public static SortPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.Find("L5").transform.Find("SortPopup").gameObject.AddMissingComponent<SortPopup>();
            }
            return instance;
        }
    }

    /// <summary>
    /// 使うポップアップのプレハブ名(PopUp・PopUpArt・PopUpFriend)
    /// </summary>
    public string SortPopupPrefabName { get; set; }

    /// <summary>
    /// 前に作ったポップアップと同じプレハブか
    /// </summary>
    public bool IsSamePopUpObjectAsPrev
    {
        get { return popupObject != null && loadedPrefabName == SortPopupPrefabName; }
    }

    /// <summary>
    /// 今のプレハブ名でポップアップを作り直す
    /// </summary>
    public void InitializeAllObjects()
    {
        if (popupObject != null)
        {
            Destroy(popupObject);
            popupObject = null;
        }
        var prefab = Resources.Load<GameObject>(PREFAB_PATH + SortPopupPrefabName);
        popupObject = NGUITools.AddChild(gameObject, prefab);
        popupObject.name = SortPopupPrefabName;
        popupObject.SetActive(false);
        loadedPrefabName = SortPopupPrefabName;
    }

    public Transform SortPopupTransform
    {
        get
        {
            if (popupObject == null)
            {
                InitializeAllObjects();
            }
            return popupObject.transform;
        }
    }

    public Transform SortByTransform
    {
        get { return SortPopupTransform.Find("SortBy"); }
    }

    public Transform RefineTransform
    {
        get { return SortPopupTransform.Find("Refine"); }
    }

    public GameObject AscendingOrderObject
    {
        get { return SortPopupTransform.Find("AscendingOrder").gameObject; }
    }

    public GameObject DescendingOrderObject
    {
        get { return SortPopupTransform.Find("DescendingOrder").gameObject; }
    }

    public GameObject UnitTypeLeaderObject
    {
        get { return SortPopupTransform.Find("UnitTypeLeader").gameObject; }
    }

    public GameObject UnitTypeHelperObject
    {
        get { return SortPopupTransform.Find("UnitTypeHelper").gameObject; }
    }

    public UIButton OKButton
    {
        get { return SortPopupTransform.Find("OKButton").GetComponent<UIButton>(); }
    }

    public UIButton CancelButton
    {
        get { return SortPopupTransform.Find("CancelButton").GetComponent<UIButton>(); }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        SortPopupTransform.gameObject.SetActive(true);
    }

    public void Close()
    {
        if (popupObject != null)
        {
            popupObject.SetActive(false);
        }
    }
}
