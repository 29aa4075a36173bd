using System;
using System.Collections.Generic;

/// <summary>
/// 列挙の拡張 (ForEach, 添字つき ForEach, 抽選 ...)
/// </summary>
public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// 添字つきの ForEach (添字は startIndex から、省略時は 0 origin)
    /// </summary>
    public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action, int startIndex = 0)
    {
        int index = startIndex;
        foreach (T item in source)
        {
            action(item, index);
            index++;
        }
    }

    /// <summary>
    /// その場で全要素に action を行う
    /// </summary>
    public static void Do<T>(this IEnumerable<T> source, Action<T> action)
    {
        source.ForEach(action);
    }

    /// <summary>
    /// null でも空でもなければ true
    /// </summary>
    public static bool IsPresent<T>(this IEnumerable<T> source)
    {
        if (source == null)
        {
            return false;
        }
        using (IEnumerator<T> e = source.GetEnumerator())
        {
            return e.MoveNext();
        }
    }

    public static bool IsBlank<T>(this IEnumerable<T> source)
    {
        return !source.IsPresent();
    }

    /// <summary>
    /// selector の値が最小の要素 (同じ値なら先のもの)
    /// </summary>
    public static T MinBy<T>(this IEnumerable<T> source, Func<T, IComparable> selector)
    {
        bool found = false;
        T min = default(T);
        IComparable minKey = null;
        foreach (T item in source)
        {
            IComparable key = selector(item);
            if (!found || key.CompareTo(minKey) < 0)
            {
                min = item;
                minKey = key;
                found = true;
            }
        }
        if (!found)
        {
            throw new InvalidOperationException("Sequence contains no elements");
        }
        return min;
    }

    /// <summary>
    /// weight の重みで1つ抽選する (重みの総和が 0 以下なら先頭)
    /// </summary>
    public static T Dice<T>(this IEnumerable<T> source, Func<T, int> weight)
    {
        var items = new List<T>(source);
        if (items.Count == 0)
        {
            throw new InvalidOperationException("Sequence contains no elements");
        }
        int total = 0;
        foreach (T item in items)
        {
            total += Math.Max(weight(item), 0);
        }
        if (total <= 0)
        {
            return items[0];
        }
        int roll = UnityEngine.Random.Range(0, total);
        foreach (T item in items)
        {
            roll -= Math.Max(weight(item), 0);
            if (roll < 0)
            {
                return item;
            }
        }
        return items[items.Count - 1];
    }

    /// <summary>
    /// ランダムに並べ替えた列
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        var items = new List<T>(source);
        for (int i = items.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = items[i];
            items[i] = items[j];
            items[j] = tmp;
        }
        return items;
    }

    /// <summary>
    /// 1要素だけの列
    /// </summary>
    public static IEnumerable<T> ToEnumerable<T>(this T item)
    {
        yield return item;
    }

    /// <summary>
    /// 先頭から count 個。足りない分は padding で埋める
    /// </summary>
    public static IEnumerable<T> TakeWithPadding<T>(this IEnumerable<T> source, int count, T padding)
    {
        int taken = 0;
        foreach (T item in source)
        {
            if (taken >= count)
            {
                yield break;
            }
            yield return item;
            taken++;
        }
        for (; taken < count; taken++)
        {
            yield return padding;
        }
    }
}
