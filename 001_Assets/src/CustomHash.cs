using ExitGames.Client.Photon;

/// <summary>
/// ルーム・プレイヤーのカスタムプロパティにまとめて渡す値の表.
/// </summary>
public class CustomHash : Hashtable
{
}
