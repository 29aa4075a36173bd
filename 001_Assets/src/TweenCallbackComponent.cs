/*
 * Wraps iTween MoveTo and ValueTo so that each returns a Deferred that is resolved when the tween
 * completes. iTween calls the named methods on this GameObject, and passes the Deferred back
 * through oncompleteparams.
 */
using System;
using System.Collections;
using UnityEngine;
using Promises;

public class TweenCallbackComponent : MonoBehaviour
{
    Action<float> onUpdate;

    public Deferred MoveTo(Hashtable parameters)
    {
        var result = new Deferred();

        var args = iTween.Hash(
            "oncomplete", "OnTweenComplete",
            "oncompleteparams", result
            );

        // Caller keys are copied over the defaults, so a caller-supplied "oncomplete" replaces the
        // resolver and the Deferred is not resolved here.
        if (parameters != null)
        {
            foreach (var key in parameters.Keys)
            {
                args[key] = parameters[key];
            }
        }

        iTween.MoveTo(this.gameObject, args);
        return result;
    }

    public Deferred ValueTo(Hashtable parameters, Action<float> onUpdate)
    {
        var result = new Deferred();

        // Stored in one shared field, so a later ValueTo call replaces the update callback for any
        // ValueTo tween still running.
        this.onUpdate = onUpdate;

        var args = iTween.Hash(
            "onupdate", "OnValueToUpdate",
            "oncomplete", "OnTweenComplete",
            "oncompleteparams", result
            );

        if (parameters != null)
        {
            foreach (var key in parameters.Keys)
            {
                args[key] = parameters[key];
            }
        }

        iTween.ValueTo(this.gameObject, args);
        return result;
    }

    public void OnValueToUpdate(float value)
    {
        this.onUpdate(value);
    }

    public void OnTweenComplete(Deferred deferred)
    {
        // Resolves whichever Deferred the tween was started with.
        deferred.Resolve();
    }
}
