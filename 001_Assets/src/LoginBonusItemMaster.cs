/// <summary>
/// One day's reward in a login bonus campaign: the item, its count and the day index that
/// LoginBonusItem matches against its own BonusIndex. All three are copied field by field from the
/// server response.
/// </summary>
public class LoginBonusItemMaster
{
    /// <summary>
    /// アイテムの個数
    /// </summary>
    public int Count { get; set; }

    /// <summary>
    /// ストーリを一日単位で分けたときの分割番号
    /// ボーナスの毎日のストーリ識別に使用
    /// </summary>
    public int BonusIndex { get; set; }
    public API.ItemMasterResponse Item { get; set; }

    public LoginBonusItemMaster()
    {
    }

    public LoginBonusItemMaster(API.LoginBonusItemMasterResponse response) : this()
    {
        FromResponse(response);
    }

    public void FromResponse(API.LoginBonusItemMasterResponse response)
    {
        Count = response.Count;
        BonusIndex = response.BonusIndex;
        Item = response.Item;
    }
}
