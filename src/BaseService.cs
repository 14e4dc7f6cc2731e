/// <summary>
/// Base for services run by ServiceManager: OnStart is called when a service starts, OnUpdate every
/// frame and OnStop when it stops.
/// </summary>
public abstract class BaseService
{
    public virtual void OnStart(params object[] args)
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnStop()
    {
    }
}
