using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// 辞書 (サーバーやPrefsからのハッシュ) の拡張
/// </summary>
public static class DictionaryExtensions
{
    /// <summary>
    /// key の値を T にして返す。無い・null・変換できないときは defaultValue
    /// (数値は int/long どちらで来ても、enum は数値からも変換する)
    /// </summary>
    public static T CastGetValue<T>(this IDictionary<string, object> hash, string key, T defaultValue = default(T))
    {
        object value;
        if (hash == null || !hash.TryGetValue(key, out value) || value == null)
        {
            return defaultValue;
        }
        if (value is T)
        {
            return (T)value;
        }
        Type type = typeof(T);
        try
        {
            if (type.IsEnum)
            {
                return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        catch (InvalidCastException)
        {
            return defaultValue;
        }
        catch (FormatException)
        {
            return defaultValue;
        }
        catch (OverflowException)
        {
            return defaultValue;
        }
    }

    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
    {
        TValue value;
        if (key != null && dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    /// <summary>
    /// 値が value の最初のキー。無ければ defaultKey
    /// </summary>
    public static TKey FindByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value, TKey defaultKey)
    {
        EqualityComparer<TValue> comparer = EqualityComparer<TValue>.Default;
        foreach (KeyValuePair<TKey, TValue> pair in dictionary)
        {
            if (comparer.Equals(pair.Value, value))
            {
                return pair.Key;
            }
        }
        return defaultKey;
    }

    /// <summary>
    /// other の中身を加える (同じキーは上書き)
    /// </summary>
    public static void Merge<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
    {
        foreach (KeyValuePair<TKey, TValue> pair in other)
        {
            dictionary[pair.Key] = pair.Value;
        }
    }
}
