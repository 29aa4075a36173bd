/// <summary>
/// グループリスト
/// 「RPCを送りたい対象はグルーブXです」という通信が可能になる
/// RPC呼び出しと同時に送る必要があるのですレイテンシに注意。
/// </summary>
public enum PhotonGroup : int
{
    /// <summary>ヒーローユニット。</summary>
    HeroUnit = 1,

    /// <summary>モンスターユニット。</summary>
    MonsterUnit = 2,
}
