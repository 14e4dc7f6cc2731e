/*
 * Reads config tables from JSON text assets loaded through App.Ins.ResMgr. LoadAll fills
 * PlayerEffects from Configs/PlayerEffect, whose text must be a JSON array of rows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class ConfigManager
{
    public List<PlayerEffectConfig> PlayerEffects = new List<PlayerEffectConfig>();

    public void LoadAll()
    {
        PlayerEffects = Load<PlayerEffectConfig>("Configs/PlayerEffect");
    }

    public List<T> Load<T>(string path) where T : BaseConfig
    {
        return JsonConvert.DeserializeObject<List<T>>((App.Ins.ResMgr.Load(path, typeof(TextAsset)) as TextAsset).text);
    }
}
