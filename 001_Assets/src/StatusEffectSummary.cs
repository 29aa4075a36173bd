/*
 * Generic base that filters a unit's mixed content list down to type T, tracks which of those
 * contents are active, and rebuilds the subclass's totals from the active ones. CacheStatusEffects
 * must run before RefreshCache. RefreshCache then calls AggregateCache, which calls Initialize and
 * then Aggregate.
 */
using System.Collections.Generic;
using UniLinq;

/// <summary>
/// 状態異常のまとめ基底クラス.
/// </summary>
public abstract class StatusEffectSummary<T> where T : StatusEffectContent
{
    bool isCached;

    /// <summary>
    /// Initializes a new instance of the <see cref="StatusEffectSummary{T}"/> class.
    /// </summary>
    public StatusEffectSummary()
    {
        StatusEffectList = new List<T>();
        ActiveStatusEffectList = new List<T>();
        isCached = false;
    }

    /// <summary>
    /// Gets the cache list.
    /// </summary>
    /// <value>The cache list.</value>
    public List<T> StatusEffectList { get; protected set; }

    /// <summary>
    /// Gets the active cache list.
    /// </summary>
    /// <value>The cache list.</value>
    public List<T> ActiveStatusEffectList { get; protected set; }

    /// <summary>
    /// ステータス再計算に対して常時更新する必要のないStatusEffectをキャッシュ.
    /// </summary>
    /// <param name="statusEffectList">Status effect list.</param>
    public void CacheStatusEffects(List<StatusEffectContent> statusEffectList, bool isReload = false)
    {
        // Without isReload, calls after the first keep the list built by the first call.
        if(!isCached || isReload)
        {
            // 内容物のクリア
            StatusEffectList.Clear();

            // 対象の型のステータス効果を保存
            foreach (var x in statusEffectList.OfType<T>())
            {
                StatusEffectList.Add(x);
            }
        }

        isCached = true;
    }

    /// <summary>
    /// バフの状態を更新.
    /// </summary>
    public void RefreshCache(bool isReload = false)
    {
        // 効果発動状態の更新チェック
        var isUpdated = false;
        // The loop does not stop at the first change, because every content's IsActive must be
        // brought up to date.
        for (var i = 0; i < StatusEffectList.Count; ++i)
        {
            var statusEffect = StatusEffectList[i];
            if(statusEffect.CheckAndUpdateCondition())
            {
                isUpdated = true;
            }
        }

        // 効果発動状態に更新がなければ集計を跳ばす
        if(isUpdated || isReload)
        {
            AggregateCache();
        }
    }

    /// <summary>
    /// Initialize must come first because each Aggregate adds onto the current totals.
    /// </summary>
    protected void AggregateCache()
    {
        ActiveStatusEffectList.Clear();

        // 効果発動中のステータス効果を集計
        ActiveStatusEffectList.AddRange(StatusEffectList.Where(x => x.IsActive));

        Initialize();
        Aggregate(ActiveStatusEffectList);
    }

    /// <summary>
    /// A null pair is skipped, and repeated keys are summed. For example, two 0.2 rates for the
    /// same key give 0.4.
    /// </summary>
    protected void MergeTypeRateMap<TKey>(Dictionary<TKey, float> map, KeyRatePair<TKey> pair)
    {
        if (pair == null) { return; }

        if (map.ContainsKey(pair.Key))
        {
            map[pair.Key] += pair.Value;
        }
        else
        {
            map.Add(pair.Key, pair.Value);
        }
    }

    public abstract void Initialize();

    public abstract void Aggregate(List<T> statusEffects);
}

/// <summary>
/// A key paired with a float rate. The constructors are protected, so only subclasses create
/// instances.
/// </summary>
public class KeyRatePair<TKey>
{
    protected KeyRatePair() { }

    protected KeyRatePair(TKey key, float value)
    {
        Key = key;
        Value = value;
    }

    public TKey Key { get; protected set; }

    public float Value { get; protected set; }
}
