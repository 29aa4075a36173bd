/*
 * Returns the unit for an id, or the shared dummy unit when the key is missing, instead of
 * throwing.
 */
using System.Collections.Generic;

/// <summary>
/// ユニットモデルの関数拡張
/// </summary>
public static class UnitUtil {
    /// <summary>
    /// ユニット辞書からユニットモデルを取得し、ない場合はダミーモデルを返す
    /// </summary>
    public static Unit GetOrDummy(this Dictionary<string, Unit> unitMap, string id) {
        return unitMap.ContainsKey(id) ? unitMap[id] : DummyUnit.SharedUnit;
    }
}
