using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

/// <summary>
/// 文字列・数値の表示用拡張
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// string.Format の短縮形 ("{0}pt".F(point))
    /// </summary>
    public static string F(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// null・空・空白だけの文字列なら true
    /// </summary>
    public static bool IsBlank(this string value)
    {
        return IsNullOrWhiteSpace(value);
    }

    public static bool IsPresent(this string value)
    {
        return !IsBlank(value);
    }

    /// <summary>
    /// 中身があればそのまま、なければ defaultValue を返す
    /// </summary>
    public static string Presence(this string value, string defaultValue)
    {
        return value.IsPresent() ? value : defaultValue;
    }

    public static bool IsNullOrWhiteSpace(string value)
    {
        if (value == null)
        {
            return true;
        }
        foreach (char c in value)
        {
            if (!char.IsWhiteSpace(c))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 3桁ごとにカンマを入れる (1234567 → "1,234,567")
    /// </summary>
    public static string NumberWithDelimiter(this int value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    public static string NumberWithDelimiter(this long value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 先頭だけ大文字、残りを小文字にする (LunaStone → Lunastone)
    /// </summary>
    public static string TitleCase(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        return char.ToUpperInvariant(value[0]) + value.Substring(1).ToLowerInvariant();
    }

    /// <summary>
    /// 公開プロパティを並べた文字列 (デバッグ表示用)
    /// </summary>
    public static string ToStringProperties<T>(T target)
    {
        if (target == null)
        {
            return "null";
        }
        var builder = new StringBuilder();
        builder.Append(typeof(T).Name).Append(" {");
        bool first = true;
        foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            if (property.GetIndexParameters().Length > 0)
            {
                continue;
            }
            builder.Append(first ? " " : ", ");
            builder.Append(property.Name).Append(" = ").Append(ValueToString(property.GetValue(target, null)));
            first = false;
        }
        builder.Append(" }");
        return builder.ToString();
    }

    static string ValueToString(object value)
    {
        if (value == null)
        {
            return "null";
        }
        if (value is string)
        {
            return (string)value;
        }
        var enumerable = value as IEnumerable;
        if (enumerable != null)
        {
            var items = new List<string>();
            foreach (object item in enumerable)
            {
                items.Add(ValueToString(item));
            }
            return "[" + string.Join(", ", items.ToArray()) + "]";
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
