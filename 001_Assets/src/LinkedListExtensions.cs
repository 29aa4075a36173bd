/*
 * Adds first-match search to LinkedList: Find walks from First along Next and returns the earliest
 * node whose value satisfies the predicate, and FindValue unwraps it.
 */
using System;
using System.Collections.Generic;

public static class LinkedListExtensions
{
    public static LinkedListNode<TSource> Find<TSource>(this LinkedList<TSource> source, Func<TSource, bool> predicate)
    {
        var node = source.First;
        while(node != null)
        {
            if(predicate(node.Value))
            {
                return node;
            }

            node = node.Next;
        }

        return null;
    }

    public static TSource FindValue<TSource>(this LinkedList<TSource> source, Func<TSource, bool> predicate)
    {
        var node = source.Find(predicate);
        // No match yields default(TSource).
        if(node == null) { return default(TSource); }

        return node.Value;
    }
}
