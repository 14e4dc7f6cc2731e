/*
 * Creates, tracks and tears down panels. Show builds a new instance on every call: it instantiates
 * the prefab at the panel's path and parents it under the root child named after its level. It
 * then adds the panel to alls, calls OnCreate, adds it to shows and calls OnShow. Hide and Destroy
 * act only on panels found in those lists, and Update forwards to every shown panel. Init must run
 * before Show, because SetParent reads root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class PanelManager
{
    /// <summary>
    /// Every panel that has been created and not yet destroyed. shows is the subset currently
    /// visible.
    /// </summary>
    public List<BasePanel> alls = new List<BasePanel>();
    public List<BasePanel> shows = new List<BasePanel>();

    public GameObject root;

    public void Init()
    {
        root = GameObject.Find("App/UI/Canvas/Panel").gameObject;
    }

    public BasePanel Show<T>( params System.Object[] args) where T : BasePanel, new()
    {
        BasePanel panel = new T();
        GameObject obj = GameObject.Instantiate(App.Ins.ResMgr.Load(panel.path, typeof(GameObject)) as GameObject);
        panel.gameObject = obj;
        RectTransform rect = obj.GetComponent<RectTransform>();
        panel.transform = rect;

        SetParent(panel.level, obj);

        alls.Add(panel);
        panel.OnCreate();

        shows.Add(panel);
        panel.OnShow(args);
        return panel;
    }

    public void Hide(BasePanel panel)
    {
        bool shown = false;
        for (int i = 0; i < shows.Count; i++)
        {
            if (shows[i] == panel)
            {
                shown = true;
                break;
            }
        }
        if (shown)
        {
            panel.OnHide();
            shows.Remove(panel);
        }
    }

    public void HideAll()
    {
        // Iterates over a copy because Hide removes entries from shows.
        List<BasePanel> temps = new List<BasePanel>(shows);
        for (int i = 0; i < temps.Count; i++)
        {
            Hide(temps[i]);
        }
    }


    public void Destroy(BasePanel panel)
    {
        // Hiding first means a shown panel gets OnHide before OnDestroy. A second Destroy of the
        // same panel finds it in neither list and does nothing.
        Hide(panel);
        bool created = false;
        for (int i = 0; i < alls.Count; i++)
        {
            if (alls[i] == panel)
            {
                created = true;
                break;
            }
        }
        if (created)
        {
            panel.OnDestroy();
            GameObject.Destroy(panel.gameObject);
            App.Ins.ResMgr.Unload(panel.path);
            Resources.UnloadUnusedAssets();
            GC.Collect();
            alls.Remove(panel);
        }
    }

    public void DestroyAll()
    {
        List<BasePanel> temps = new List<BasePanel>(alls);
        for (int i = 0; i < temps.Count; i++)
        {
            Destroy(temps[i]);
        }
    }

    public void Update()
    {
        for (int i = 0; i < shows.Count; i++)
        {
            shows[i].OnUpdate();
        }
    }

    public void SetParent(PanelLevel level, GameObject gameObject)
    {
        // The root must have a child whose name equals the level's enum name. For example,
        // PanelLevel.Popup needs a child named "Popup".
        GameObject parent = root.transform.Find(level.ToString()).gameObject;
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        Vector2 sizeDelta = rect.sizeDelta;
        Vector3 anchoredPosition3D = rect.anchoredPosition3D;
        Vector3 localEulerAngles = rect.localEulerAngles;
        Vector3 localScale = rect.localScale;
        // SetParent keeps the world transform by default, so the size, anchored position, rotation
        // and scale are saved before and restored after to keep the prefab's local layout.
        rect.transform.SetParent(parent.transform);
        rect.sizeDelta = sizeDelta;
        rect.anchoredPosition3D = anchoredPosition3D;
        rect.localEulerAngles = localEulerAngles;
        rect.localScale = localScale;
    }
}
