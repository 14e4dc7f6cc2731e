using System;
using System.Collections.Generic;

/// <summary>
/// Event bus keyed by event name. Handlers take 0 to 3 typed arguments (the delegates of
/// Callbacks.cs); a broadcast reaches only the handlers of its own name and argument types.
/// </summary>
public class Messenger
{
    private Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    private void AddListener(string eventType, Delegate handler)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        eventTable[eventType] = Delegate.Combine(d, handler);
    }

    private void RemoveListener(string eventType, Delegate handler)
    {
        Delegate d;
        // Removing what isn't there does nothing.
        if (eventTable.TryGetValue(eventType, out d))
        {
            d = Delegate.Remove(d, handler);
            if (d == null)
            {
                eventTable.Remove(eventType);
            }
            else
            {
                eventTable[eventType] = d;
            }
        }
    }

    private Delegate GetListener(string eventType)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        return d;
    }

    public void Add(string eventType, Callback handler) { AddListener(eventType, handler); }
    public void Add<T>(string eventType, Callback<T> handler) { AddListener(eventType, handler); }
    public void Add<T, U>(string eventType, Callback<T, U> handler) { AddListener(eventType, handler); }
    public void Add<T, U, V>(string eventType, Callback<T, U, V> handler) { AddListener(eventType, handler); }

    public void Remove(string eventType, Callback handler) { RemoveListener(eventType, handler); }
    public void Remove<T>(string eventType, Callback<T> handler) { RemoveListener(eventType, handler); }
    public void Remove<T, U>(string eventType, Callback<T, U> handler) { RemoveListener(eventType, handler); }
    public void Remove<T, U, V>(string eventType, Callback<T, U, V> handler) { RemoveListener(eventType, handler); }

    /// <summary>
    /// The handler list is taken before the call, so a handler may remove itself while it runs.
    /// Broadcasting to nobody does nothing.
    /// </summary>
    public void Broadcast(string eventType)
    {
        Callback callback = GetListener(eventType) as Callback;
        if (callback != null) callback();
    }

    public void Broadcast<T>(string eventType, T arg1)
    {
        Callback<T> callback = GetListener(eventType) as Callback<T>;
        if (callback != null) callback(arg1);
    }

    public void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Callback<T, U> callback = GetListener(eventType) as Callback<T, U>;
        if (callback != null) callback(arg1, arg2);
    }

    public void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        Callback<T, U, V> callback = GetListener(eventType) as Callback<T, U, V>;
        if (callback != null) callback(arg1, arg2, arg3);
    }
}
