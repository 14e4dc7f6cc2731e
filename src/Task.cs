/*
 * Wraps an IEnumerator so it can be paused, resumed and stopped from outside. Start runs
 * CallWrapper on a MonoBehaviour; CallWrapper steps the inner enumerator by hand and passes each
 * yielded value on to Unity. When the loop ends, Finished fires with true if Stop was called, or
 * false if the enumerator ran out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Task
{
    public delegate void FinishedHandler(bool manual);

    public event FinishedHandler Finished;

    IEnumerator coroutine;

    bool running;
    bool paused;
    bool stopped;

    public Task(IEnumerator c)
    {
        this.coroutine = c;
    }

    public void Pause()
    {
        paused = true;
    }

    public void Unpause()
    {
        paused = false;
    }

    public void Start(MonoBehaviour mono)
    {
        running = true;
        mono.StartCoroutine(CallWrapper());
    }

    public void Stop()
    {
        // Only flags are changed: the wrapper leaves its loop the next time it resumes, and
        // Finished still fires.
        stopped = true;
        running = false;
    }

    IEnumerator CallWrapper()
    {
        // Waiting one frame first means a Pause or Stop issued right after Start applies before
        // any wrapped code runs.
        yield return null;

        IEnumerator e = coroutine;
        while (running)
        {
            if (paused)
            {
                yield return null;
            }
            else
            {
                if (e != null && e.MoveNext())
                {
                    // Nested yield instructions such as WaitForSeconds pass through, so Unity
                    // waits on them before the next MoveNext.
                    yield return e.Current;
                }
                else
                {
                    running = false;
                }
            }
        }

        FinishedHandler finished = Finished;
        if (finished != null) finished(stopped);
    }
}
