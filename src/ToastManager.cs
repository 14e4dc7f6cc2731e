/*
 * Queues toast messages and shows them one at a time under the Toast canvas object. Show only
 * enqueues. Update, which must be called repeatedly after Init has found the root, creates the
 * first queued toast whenever no timer is pending. The timer destroys the toast after its duration
 * and clears itself, which lets the next one appear.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToastData
{
    public string text;
    public float duration;

    public ToastData(string text, float duration)
    {
        this.text = text;
        this.duration = duration;
    }
}

public class Toast
{
    public GameObject gameObject;
    public RectTransform transform;
    public Image image;
    public Text text;
    public float duration;

    public Toast(GameObject gameObject, string text, float duration)
    {
        this.gameObject = gameObject;
        transform = gameObject.GetComponent<RectTransform>();
        image = gameObject.GetComponent<Image>();
        this.text = transform.Find("Text").GetComponent<Text>();
        this.text.text = text;
        this.duration = duration;
    }
}

public class ToastManager
{
    /// <summary>
    /// Queue in arrival order; the entry at index 0 is shown next.
    /// </summary>
    List<ToastData> datas = new List<ToastData>();
    /// <summary>
    /// Non-null while a toast is on screen; it acts as the busy flag that Update checks.
    /// </summary>
    Timer timer;
    GameObject root;

    public void Init()
    {
        root = GameObject.Find("App/UI/Canvas/Toast").gameObject;
    }

    /// <summary>
    /// Duration defaults to 2 seconds. Nothing is shown until Update runs.
    /// </summary>
    public void Show(string text, float duration = 2)
    {
        ToastData data = new ToastData(text, duration);
        datas.Add(data);
    }

    public void Update()
    {
        // After three quick Show calls, the first toast appears now. The second waits until the
        // first's timer fires and sets timer to null.
        if (datas.Count > 0 && timer == null)
        {
            ToastData data = datas[0];
            GameObject go = GameObject.Instantiate(App.Ins.ResMgr.Load("Prefabs/Toast/Toast", typeof(GameObject)) as GameObject);
            SetParent(go);
            Toast toast = new Toast(go, data.text, data.duration);
            timer = App.Ins.Mono.Call(data.duration, () =>
            {
                GameObject.Destroy(toast.gameObject);
                App.Ins.ResMgr.Unload("Prefabs/Toast/Toast");
                // After each toast, the prefab is unloaded, unused assets are released and a
                // garbage collection is forced.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                timer = null;
            });
            datas.RemoveAt(0);
        }
    }

    /// <summary>
    /// Saves the RectTransform size, position, rotation and scale, reparents to root and writes
    /// them back, so the prefab keeps its layout under the new parent.
    /// </summary>
    public void SetParent(GameObject gameObject)
    {
        RectTransform transform = gameObject.GetComponent<RectTransform>();
        Vector2 sizeDelta = transform.sizeDelta;
        Vector3 anchoredPosition3D = transform.anchoredPosition3D;
        Vector3 localEulerAngles = transform.localEulerAngles;
        Vector3 localScale = transform.localScale;

        transform.transform.SetParent(root.transform);
        transform.sizeDelta = sizeDelta;
        transform.anchoredPosition3D = anchoredPosition3D;
        transform.localEulerAngles = localEulerAngles;
        transform.localScale = localScale;
    }
}
