/*
 * Asset holding per-unit texture offset and scale settings for the attack button, skill cut-in and
 * guild battle cut-in. Each defaults to zero offset and unit scale.
 */
using System;
using UnityEngine;

/// <summary>
/// ローカルで持つユニットの情報
/// </summary>
public class UnitLocalData : ScriptableObject {

    [Serializable]
    public class OffsetData {
        public Vector2 textureOffset = Vector2.zero;
        public Vector2 textureScale = Vector2.one;
    }

    [Tooltip("攻撃ボタンのテクスチャ設定")]
    [SerializeField]
    public OffsetData attackButton = new OffsetData();

    [Tooltip("スキルカットインのテクスチャ設定")]
    [SerializeField]
    public OffsetData cutin = new OffsetData();

    [Tooltip("ギルドバトルカットインのテクスチャ設定")]
    [SerializeField]
    public OffsetData guildBattleCutin = new OffsetData();
}
