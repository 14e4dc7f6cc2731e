/// <summary>
/// One row of the Configs/PlayerEffect table, filled from JSON by ConfigManager.
/// </summary>
public class PlayerEffectConfig : BaseConfig
{
    public int Type;
    public string Icon;
    public string Effect;
}
