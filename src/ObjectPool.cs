/*
 * Recycles pooled objects. New hands out the oldest stored instance, or builds one through the
 * type's parameterless constructor when the queue is empty, and calls OnNew either way. Store
 * calls OnStore and queues the object, and Dispose disposes only the queued objects.
 */
using System.Collections;
using System.Collections.Generic;

public class ObjectPool<T> : System.IDisposable where T : IPoolable, System.IDisposable
{
    /// <summary>
    /// 创建对象
    /// </summary>
    public T New(params object[] args)
    {
        T obj;

        if (objs.Count <= 0)
        {
            obj = (T)System.Activator.CreateInstance(typeof(T));
        }
        else
        {
            obj = objs.Dequeue();
        }

        obj.OnNew(args);

        return obj;
    }
    
    /// <summary>
    /// 存储对象
    /// </summary>
    public void Store(T obj)
    {
        obj.OnStore();
        objs.Enqueue(obj);
    }

    /// <summary>
    /// 销毁对象池
    /// </summary>
    public void Dispose()
    {
        while (objs.Count > 0)
        {
            T obj = objs.Dequeue();
            obj.Dispose();
        }
    }

    /// <summary>
    /// 所有保存的对象
    /// </summary>
    private Queue<T> objs = new Queue<T>();
}
