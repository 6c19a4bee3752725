// Stand-in for Futile's Futile component (Futile 2D framework): the MonoBehaviour that sets up the
// stage, screen, atlases and touches in Init, then each Update checks the screen size, dispatches
// the mouse as a touch, fires SignalUpdate and runs the delayed callbacks that are due.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Futile : MonoBehaviour
{
    public static Futile instance = null;

    public static FStage stage;
    public static FScreen screen;
    public static FAtlasManager atlasManager = new FAtlasManager();
    public static FTouchManager touchManager = new FTouchManager();

    /// <summary>
    /// Scale of the loaded assets (from the resolution level).
    /// </summary>
    public static float resourceScale = 1f;

    /// <summary>
    /// Screen pixels per point.
    /// </summary>
    public static float displayScale = 1f;

    /// <summary>
    /// Asset suffix of the resolution level, e.g. "_Scale2".
    /// </summary>
    public static string resourceSuffix = string.Empty;

    public static Color white = Color.white;

    /// <summary>
    /// Fired once per frame, after touches and before delayed callbacks.
    /// </summary>
    public event Action SignalUpdate;

    protected bool _isInitialized = false;
    protected List<FDelayedCallback> _delayedCallbacks = new List<FDelayedCallback>();
    protected double _time = 0.0;
    protected long _callbackCount = 0;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Picks the resolution level from the screen size, then makes a fresh atlas manager, touch
    /// manager and stage.
    /// </summary>
    public void Init(FutileParams futileParams)
    {
        instance = this;
        atlasManager = new FAtlasManager();
        touchManager = new FTouchManager();
        screen = new FScreen(futileParams);
        stage = new FStage();
        FSoundManager.StopAllDedicatedSounds();
        _isInitialized = true;
    }

    public FDelayedCallback StartDelayedCallback(Action func, float delayTime)
    {
        return AddDelayedCallback(new FDelayedCallback(func, delayTime));
    }

    public FDelayedCallback StartDelayedCallback(Action<object> func, object param, float delayTime)
    {
        return AddDelayedCallback(new FDelayedCallback(func, param, delayTime));
    }

    /// <summary>
    /// Removes every pending call of this method on this target.
    /// </summary>
    public void StopDelayedCall(Action func)
    {
        _delayedCallbacks.RemoveAll(callback => callback.func != null && callback.func.Equals(func));
    }

    public void StopDelayedCall(FDelayedCallback delayedCallback)
    {
        _delayedCallbacks.Remove(delayedCallback);
    }

    protected FDelayedCallback AddDelayedCallback(FDelayedCallback callback)
    {
        callback.dueTime = _time + Math.Max(0f, callback.delay);
        callback.order = _callbackCount++;
        _delayedCallbacks.Add(callback);
        return callback;
    }

    private void Update()
    {
        if (_isInitialized)
        {
            screen.Update();
            touchManager.Update();
        }

        if (SignalUpdate != null) SignalUpdate();

        UpdateDelayedCallbacks();
    }

    /// <summary>
    /// Runs the due calls in order of due time. A call stopped by an earlier one in the same
    /// frame does not run; calls added meanwhile wait for a later frame.
    /// </summary>
    protected void UpdateDelayedCallbacks()
    {
        _time += Time.deltaTime;

        // A small tolerance so that a delay of whole frames is not pushed one frame late by rounding.
        List<FDelayedCallback> due = _delayedCallbacks.FindAll(callback => callback.dueTime <= _time + 0.00001);
        if (due.Count == 0) return;
        due.Sort((a, b) => a.dueTime != b.dueTime ? a.dueTime.CompareTo(b.dueTime) : a.order.CompareTo(b.order));

        foreach (FDelayedCallback callback in due)
        {
            if (!_delayedCallbacks.Remove(callback)) continue;
            callback.Call();
        }
    }
}
