/// <summary>
/// Base for config rows that ConfigManager.Load deserializes from JSON, each carrying an ID.
/// </summary>
public abstract class BaseConfig
{
    public int ID;

    protected BaseConfig()
    {
    }
}
