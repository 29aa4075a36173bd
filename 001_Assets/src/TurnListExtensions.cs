/*
 * Removes every matching turn from a linked turn list in one forward pass.
 */
using System.Collections.Generic;

public static class TurnListExtensions
{
    //extension method
    public static void RemoveAll(this LinkedList<Turn> turnList, System.Func<Turn, bool> selector)
    {
        var node = turnList.First;
        while(node != null)
        {
            // Next is read before Remove detaches the node.
            var next = node.Next;

            var t = node.Value;
            if(selector(t))
            {
                turnList.Remove(node);
            }

            node = next;
        }
    }
}
