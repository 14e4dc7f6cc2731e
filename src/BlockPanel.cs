/*
 * Declares a Top-level panel with its prefab path and no other behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 阻塞面板
/// </summary>
public class BlockPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Top; } }
    public override string path { get { return "Prefabs/Panels/BlockPanel"; } }

}
