/*
 * Null-propagating helpers for reference types: With runs the selector only when the source is
 * non-null, otherwise returning default or the supplied fallback; OrElse substitutes a fallback
 * for null.
 */
using System;

public static class NullExtensions
{
    public static TR With<T, TR>(this T source, Func<T, TR> selector) where T : class
    {
        if(source == null)
        {
            return default(TR);
        }

        return selector(source);
    }

    public static TR With<T, TR>(this T source, Func<T, TR> selector, TR defaultValue) where T : class
    {
        if(source == null)
        {
            return defaultValue;
        }

        return selector(source);
    }

    public static T OrElse<T>(this T source, T defaultValue) where T : class
    {
        if(source == null)
        {
            return defaultValue;
        }

        return source;
    }
}
