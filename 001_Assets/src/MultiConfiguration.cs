/*
 * Serialized asset that holds per-player battle number colours, looked up by a 1-based player
 * number.
 */
using UnityEngine;

/// <summary>
/// バトルでのマルチプレイ関連の設定を管理するクラス。
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject/MultiConfiguration", fileName = "MultiConfiguration")]
public class MultiConfiguration : ScriptableObject
{
    [SerializeField]
    public Player[] players;

    /// <summary>
    /// プレイヤーのバトル時の設定を返す。
    /// </summary>
    public Player GetPlayerConfiguration(int playerNumber)
    {
        // プレイヤー番号は1から始まるので、0始まりに変更する。
        var playerIndex = playerNumber - 1;

        // 指定したプレイヤー番号に対する設定が登録されていない。
        if (playerIndex < 0 || players.Length <= playerIndex)
        {
            // Example: playerNumber 1 reads players[0]. Zero, negative numbers or numbers past
            // players.Length return null rather than throwing, so callers must check for null.
            return null;
        }

        return players[playerIndex];
    }

    /// <summary>
    /// プレイヤーごとの設定。
    /// </summary>
    [System.Serializable]
    public class Player
    {
        // 数字のグラデーション（上）。
        public Color numberGradientTop;
        // 数字のグラデーション（下）。
        public Color numberGradientBottom;
    }
}
