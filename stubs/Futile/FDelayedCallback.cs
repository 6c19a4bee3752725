// Stand-in for Futile's FDelayedCallback (Futile 2D framework): a call that Futile runs once its
// delay has passed; returned by Futile.StartDelayedCallback so it can be stopped.
using System;

public class FDelayedCallback
{
    public readonly Action func;
    public readonly Action<object> funcWithParam;
    public readonly object param;
    public readonly float delay;

    /// <summary>
    /// Futile's clock time at which the call is due.
    /// </summary>
    internal double dueTime;

    /// <summary>
    /// Order of creation, to keep calls due at the same time in the order they were asked.
    /// </summary>
    internal long order;

    public FDelayedCallback(Action func, float delay)
    {
        this.func = func;
        this.delay = delay;
    }

    public FDelayedCallback(Action<object> funcWithParam, object param, float delay)
    {
        this.funcWithParam = funcWithParam;
        this.param = param;
        this.delay = delay;
    }

    internal void Call()
    {
        if (func != null) func();
        else if (funcWithParam != null) funcWithParam(param);
    }
}
