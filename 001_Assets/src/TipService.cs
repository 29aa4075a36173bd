/*
 * Builds tips from a read-tips response and hands them out in round-robin order, with a default
 * Tip when none are loaded.
 */
using Promises;
using System.Collections.Generic;
using UnityEngine;
using Deferred = Promises.Deferred;

public class TipService : SingletonMonoBehaviour<TipService>
{
    private List<Tip> Tips;

    private int nextTipIndex;

    public void PrepareTips(API.ReadTipsResponse response)
    {
        Tips = new List<Tip>(response.Tips.Count);
        nextTipIndex = 0;
        foreach (var tipResponse in response.Tips)
        {
            Tips.Add(new Tip(tipResponse));
        }
    }

    public Tip Choice()
    {
        if (null == Tips || Tips.Count == 0)
        {
            return new Tip();
        }

        var nextTip = Tips[nextTipIndex];
        // Wraps around: with 3 tips the indices run 0, 1, 2, 0.
        nextTipIndex = (nextTipIndex + 1) % Tips.Count;
        return nextTip;
    }
}
