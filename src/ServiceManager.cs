/*
 * Holds at most one running service per type and calls OnUpdate on each of them every frame from
 * App.Update. Start returns the existing instance when that type is already running and ignores
 * args in that case. Stop calls OnStop and removes the service.
 */
using System;
using System.Collections.Generic;

public class ServiceManager
{
    public Dictionary<Type, BaseService> map = new Dictionary<Type, BaseService>();

    public BaseService Start<T>(params object[] args) where T : BaseService, new()
    {
        BaseService service;
        if (!map.TryGetValue(typeof(T), out service))
        {
            service = new T();
            service.OnStart(args);

            map.Add(service.GetType(), service);
        }

        return service;
    }

    public void Stop<T>() where T : BaseService, new()
    {
        BaseService service;
        if (map.TryGetValue(typeof(T), out service))
        {
            service.OnStop();
            map.Remove(service.GetType());
        }
    }

    public void Stop(BaseService service)
    {
        if (map.ContainsKey(service.GetType()))
        {
            service.OnStop();
            map.Remove(service.GetType());
        }
    }

    public void Update()
    {
        var enumerator = map.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Services must not be started or stopped from inside OnUpdate: changing map while
            // this enumerator runs makes the next MoveNext throw.
            enumerator.Current.Value.OnUpdate();
        }
    }
}
