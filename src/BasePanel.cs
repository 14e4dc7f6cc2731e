/*
 * Base for a UI panel that owns child fragments. ShowFragment instantiates a fragment prefab under
 * the panel, records it in showFrags and calls its OnCreate then OnShow. OnUpdate forwards frame
 * updates only to fragments whose object is active. HideFragment and OnHide tear fragments down
 * completely (hide, destroy, unload the prefab) rather than keeping them, so showing the panel
 * again needs fresh ShowFragment calls.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BasePanel
{
	public GameObject gameObject;
	public RectTransform transform;

	public List<BaseFragment> showFrags = new List<BaseFragment>();

	public abstract PanelLevel level { get; }

	/// <summary>
	/// 预制体路径
	/// </summary>
	public abstract string path { get; }

	/// <summary>
	/// 初始化
	/// </summary>
	public virtual void OnCreate() { }

	/// <summary>
	/// 显示
	/// </summary>
	public virtual void OnShow(params object[] args)
	{
		gameObject.SetActive(true);
		// The last sibling draws on top of its siblings in a UI hierarchy, so a shown panel covers
		// the others under the same parent.
		transform.SetAsLastSibling();
	}
	/// <summary>
	/// 隐藏
	/// </summary>
	public virtual void OnHide()
	{
		gameObject.SetActive(false);
		// Each fragment is hidden, destroyed and has its prefab unloaded. The list is cleared only
		// after the loop, so indexes stay valid while it runs.
		transform.SetAsFirstSibling();
		//销毁碎片
		for (int i = 0; i < showFrags.Count; i++)
		{
			showFrags[i].OnHide();
			showFrags[i].OnDestroy();
			GameObject.Destroy(showFrags[i].gameObject);
			App.Ins.ResMgr.Unload(showFrags[i].path);
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		showFrags.Clear();
	}
	/// <summary>
	/// 销毁
	/// </summary>
	public virtual void OnDestroy() { }
	/// <summary>
	/// 帧更新
	/// </summary>
	public virtual void OnUpdate()
	{
		for (int i = 0; i < showFrags.Count; i++)
		{
			if (showFrags[i].gameObject.activeSelf)
			{
				showFrags[i].OnUpdate();
			}
		}
	}
	public BaseFragment ShowFragment<T>(GameObject parent = null, params object[] args) where T : BaseFragment, new()
	{
		BaseFragment frag = new T();
		GameObject gameObject = GameObject.Instantiate(App.Ins.ResMgr.Load(frag.path, typeof(GameObject)) as GameObject);
		frag.gameObject = gameObject;
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		frag.transform = transform;
		// Layout values are read before reparenting and written back afterwards. SetParent keeps
		// the world position by default, which would otherwise change the prefab's local size,
		// position, rotation and scale.
		Vector2 sizeDelta = transform.sizeDelta;
		Vector3 anchoredPosition3D = transform.anchoredPosition3D;
		Vector3 localEulerAngles = transform.localEulerAngles;
		Vector3 localScale = transform.localScale;
		transform.transform.SetParent(parent != null ? parent.transform : this.transform);
		transform.sizeDelta = sizeDelta;
		transform.anchoredPosition3D = anchoredPosition3D;
		transform.localEulerAngles = localEulerAngles;
		transform.localScale = localScale;
		frag.panel = this;
		showFrags.Add(frag);
		frag.OnCreate();
		frag.OnShow(args);
		return frag;
	}

	public void HideFragment(BaseFragment frag)
	{
		bool has = false;
		for (int i = 0; i < showFrags.Count; i++)
		{
			if (showFrags[i] == frag)
			{
				has = true;
				break;
			}
		}

		// Only a fragment this panel created is torn down; null or a foreign fragment leaves
		// everything unchanged.
		if (has)
		{
			frag.OnHide();
			frag.OnDestroy();
			GameObject.Destroy(frag.gameObject);
			App.Ins.ResMgr.Unload(frag.path);
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			showFrags.Remove(frag);
		}
	}
}
