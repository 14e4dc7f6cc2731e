using System;
using UnityEngine;

/// <summary>
/// Made by MonoDispatcher.Call and updated by it once a frame until isDone. Counts game time, or
/// real time with useRealTime; onUpdate gets the elapsed seconds and onComplete runs once at the
/// end, or at the end of each round when looped.
/// </summary>
public class Timer
{
    public float duration;
    public bool isLooped;
    public bool useRealTime;
    public bool isDone;

    private Action onComplete;
    private Action<float> onUpdate;
    private MonoBehaviour autoDestroyOwner;
    private bool hasAutoDestroyOwner;
    private float startTime;

    public Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool useRealTime, MonoBehaviour autoDestroyOwner)
    {
        this.duration = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.isLooped = isLooped;
        this.useRealTime = useRealTime;
        this.autoDestroyOwner = autoDestroyOwner;
        this.hasAutoDestroyOwner = autoDestroyOwner != null;
        this.startTime = GetWorldTime();
    }

    /// <summary>
    /// Ends the timer without completing it.
    /// </summary>
    public void Cancel()
    {
        isDone = true;
    }

    public void Update()
    {
        if (isDone)
        {
            return;
        }

        // A destroyed owner compares equal to null and cancels the timer.
        if (hasAutoDestroyOwner && autoDestroyOwner == null)
        {
            Cancel();
            return;
        }

        float elapsed = GetWorldTime() - startTime;
        if (onUpdate != null)
        {
            onUpdate(Math.Min(elapsed, duration));
        }

        if (elapsed >= duration)
        {
            if (onComplete != null)
            {
                onComplete();
            }

            if (isLooped)
            {
                startTime = GetWorldTime();
            }
            else
            {
                isDone = true;
            }
        }
    }

    private float GetWorldTime()
    {
        return useRealTime ? Time.realtimeSinceStartup : Time.time;
    }
}
