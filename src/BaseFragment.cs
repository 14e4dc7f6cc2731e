using UnityEngine;

/// <summary>
/// Part of a panel made from a prefab; the panel calls OnCreate once, then OnShow, and later OnHide
/// and OnDestroy.
/// </summary>
public abstract class BaseFragment
{
	public BasePanel panel;
	public GameObject gameObject;
	public RectTransform transform;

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
	public virtual void OnShow(params object[] args) { gameObject.SetActive(true); }
	/// <summary>
	/// 隐藏
	/// </summary>
	public virtual void OnHide() { gameObject.SetActive(false); }
	/// <summary>
	/// 销毁
	/// </summary>
	public virtual void OnDestroy() { }
	/// <summary>
	/// 帧更新
	/// </summary>
	public virtual void OnUpdate() { }
}
