using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled icon button for one PlayerEffectConfig. The constructor instantiates the prefab and wires
/// the click once. OnNew binds the cell to a parent, a config and a callback, and OnStore hides it
/// and releases the icon. Dispose stores it, then destroys the object and unloads the prefab.
/// </summary>
public class EffectCell : IPoolable, IDisposable
{
	public GameObject gameObject;
	public RectTransform transform;

	public PlayerEffectConfig cfg;
	public Image frame;

	public Action<PlayerEffectConfig> onClick;

	public EffectCell()
	{
		gameObject = GameObject.Instantiate(App.Ins.ResMgr.Load("Prefabs/Widgets/EffectCell", typeof(GameObject)) as GameObject);
		this.transform = gameObject.GetComponent<RectTransform>();
		frame = transform.Find("frame").GetComponent<Image>();
		// The listener reads cfg and onClick at click time, so rebinding through OnNew changes
		// what later clicks report without adding listeners.
		transform.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (onClick != null)
			{
				onClick(cfg);
			}
		});

	}

	public void OnNew(params object[] args)
	{
		// args must be the parent GameObject, the config and the callback, in that order; a null
		// parent or config throws below.
		GameObject parent = args[0] as GameObject;
		cfg = args[1] as PlayerEffectConfig;
		onClick = args[2] as Action<PlayerEffectConfig>;
		gameObject.SetActive(true);
		transform.SetParent(parent.transform);
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		transform.Find("icon").GetComponent<Image>().sprite = App.Ins.ResMgr.Load(cfg.Icon, typeof(Sprite)) as Sprite;
	}

	public void OnStore()
	{
		gameObject.SetActive(false);
		// Guarded by cfg, so storing a never-bound or already-stored cell skips the icon unload.
		if (cfg != null)
		{
			transform.Find("icon").GetComponent<Image>().sprite = null;
			App.Ins.ResMgr.Unload(cfg.Icon);
			Resources.UnloadUnusedAssets();
			GC.Collect();
			cfg = null;
		}
	}

	public void OnSelect()
	{
		frame.gameObject.SetActive(true);
	}
	public void OnDeselect()
	{
		frame.gameObject.SetActive(false);
	}

	public void Dispose()
	{
		OnStore();
		GameObject.Destroy(gameObject);
		App.Ins.ResMgr.Unload("Prefabs/Widgets/EffectCell");
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
