/*
 * Pairs an action with a frame; Execute runs the action if one is set, and marks it executed even
 * when it is null.
 */
using System;

public class SsCallback
{
    public int frame;
    public Action action;
    public bool executed;

    public SsCallback(int frame, Action action)
    {
        this.frame = frame;
        this.action = action;
        executed = false;
    }

    public void Execute()
    {
        if (action != null)
        {
            action();
        }
        executed = true;
    }
}
