using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Base for the in-game side menu: a back button, a recording control with a running timer, and a
/// list of effect cells split into head (type 0) and skeleton (type 1). OnShow expects a
/// PlayingFragmentSetting and a close Action. The setting holds the chosen type, head, skeleton and
/// record flags, and every change is written back to it. Cells come from a pool and are rebuilt on
/// each type switch, and clicking one toggles that effect on the player renderer. Subclasses supply
/// the prefab path, sideHidePos and content rotation.
/// </summary>
public abstract class PlayingFragment : BaseFragment
{
	/// <summary>
	/// cells lists the pooled cells currently on screen; SwitchType and OnDestroy return them to
	/// cellPool.
	/// </summary>
	public ObjectPool<EffectCell> cellPool = new ObjectPool<EffectCell>();
	public List<EffectCell> cells = new List<EffectCell>();
	public GameObject cellParent;

	public PlayingFragmentSetting setting;
	public Action onClose;

	public GameObject content;
	public Vector2 sideHidePos;
	public RectTransform side;
	public GameObject record;
	public GameObject recordCtrl;
	public GameObject p;
	public GameObject effect;
	public Toggle headTog;
	public Toggle skeletonTog;

	public Text recordTimeTxt;
	public GameObject recordOn;
	public GameObject recordOf;

	private bool flag_record;
	/// <summary>
	/// With flag_effect set, OnCreate hides the effect button and list, and OnUpdate uses the
	/// simpler side layout.
	/// </summary>
	private bool flag_effect = true;

	public override void OnCreate()
	{
		base.OnCreate();

		p = transform.Find("content/side/p").gameObject;
		effect = transform.Find("content/side/effect").gameObject;
		content = transform.Find("content").gameObject;
		cellParent = transform.Find("content/side/effect/sv_effect/Viewport/Content").gameObject;

		recordTimeTxt = transform.Find("content/side/recordCtrl/on/time").GetComponent<Text>();
		recordOn = transform.Find("content/side/recordCtrl/on").gameObject;
		recordOf = transform.Find("content/side/recordCtrl/of").gameObject;

		transform.Find("content/btn_back").GetComponent<Button>().onClick.AddListener(() =>
		{
			if (onClose != null)
			{
				onClose();
			}
		});
		side = transform.Find("content/side").GetComponent<RectTransform>();

		recordCtrl = transform.Find("content/side/recordCtrl").gameObject;
		transform.Find("content/side/btn_effect").GetComponent<Button>().onClick.AddListener(() =>
		{
			setting.effect = !setting.effect;
		});
		record = transform.Find("content/side/btn_record").gameObject;
		transform.Find("content/side/btn_record").GetComponent<Button>().onClick.AddListener(() =>
		{
			OpenRecordCtrl(true);
		});

		// Stop button: ends the replay and the countdown, then flips the on and off views through
		// OpenRecord.
		transform.Find("content/side/recordCtrl/on/btn").GetComponent<Button>().onClick.AddListener(()=> {
			App.Ins.Replay.Stop();
			setting.StopTimeDown();
			OpenRecord(!recordOn.activeSelf);

			App.Ins.Umeng.Event(MyUMEvent.KW_Event_Gaming, MyUMKey.KW_Key_ButtonClick, "结束录制按钮");
		});
		transform.Find("content/side/recordCtrl/of/btn").GetComponent<Button>().onClick.AddListener(() => {
			setting.StartTimeDown();
			App.Ins.Replay.Start();
			OpenRecord(!recordOn.activeSelf);

			App.Ins.Umeng.Event(MyUMEvent.KW_Event_Gaming, MyUMKey.KW_Key_ButtonClick, "开始录制按钮");
		});
		transform.Find("content/side/recordCtrl/of/btn_close").GetComponent<Button>().onClick.AddListener(() => {
			OpenRecordCtrl(false);
		});

		Transform headArrow = transform.Find("content/side/effect/tog_effect/tog_head/Image");
		Transform skeletonArrow = transform.Find("content/side/effect/tog_effect/tog_skeleton/Image");
		headTog = transform.Find("content/side/effect/tog_effect/tog_head").GetComponent<Toggle>();
		headTog.onValueChanged.AddListener(isOn =>
		{
			if (isOn)
			{
				SwitchType(0);
				Select(0, setting.head);
				if (headArrow != null) headArrow.gameObject.SetActive(true);
				if (skeletonArrow != null) skeletonArrow.gameObject.SetActive(false);
			}
		});
		skeletonTog = transform.Find("content/side/effect/tog_effect/tog_skeleton").GetComponent<Toggle>();
		skeletonTog.onValueChanged.AddListener(isOn =>
		{
			if (isOn)
			{
				SwitchType(1);
				Select(1, setting.skeleton);
				if (headArrow != null) headArrow.gameObject.SetActive(false);
				if (skeletonArrow != null) skeletonArrow.gameObject.SetActive(true);
			}
		});

		if (flag_effect)
		{
			transform.Find("content/side/btn_effect").gameObject.SetActive(false);
			effect.gameObject.SetActive(false);
			p.gameObject.SetActive(true);
		}
		if (flag_record)
		{
			transform.Find("content/side/btn_record").gameObject.SetActive(false);
			transform.Find("content/side/recordCtrl").gameObject.SetActive(false);
		}
	}

	public override void OnShow(params object[] args)
	{
		base.OnShow(args);
		PlayingFragmentSetting setting = args[0] as PlayingFragmentSetting;
		Action onClose = args[1] as Action;
		this.setting = setting;
		this.onClose = onClose;

		// Setting isOn to true fires that toggle's listener, which already switches and selects.
		// The explicit calls below still build the cells when the toggle was already on and no
		// event fires.
		headTog.isOn = setting.type == 0;
		skeletonTog.isOn = setting.type == 1;
		SwitchType(setting.type);
		Select(setting.type, setting.type == 0 ? setting.head : setting.skeleton);

		OpenRecord(setting.record);
		OpenRecordCtrl(setting.recordCtrl);

		// Paired with the removal in OnHide, so a shown fragment holds exactly one timer handler.
		setting.onTimeDown += OnTimeDown;
	}

	void OnTimeDown(float d)
	{
		// Whole seconds are split into mm:ss with minutes capped at 99. For example, d = 125.7
		// gives 125, minute 2 and second 5, shown as 02:05, while 6000 seconds gives 100 minutes,
		// shown as 99:00.
		int timed = (int)d;
		int minute = timed / 60;
		int second = timed % 60;
		string m;
		if (minute > 99)
		{
			m = "99";
		}
		else if (minute > 9 && minute <= 99)
		{
			m = minute.ToString();
		}
		else
		{
			m = "0" + minute;
		}
		string s;
		if (second > 9)
		{
			s = second.ToString();
		}
		else
		{
			s = "0" + second;
		}
		recordTimeTxt.text = m + ":" + s;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// True when any player is being tracked (not lost).
		bool tracked = false;
		// tracked ends true if at least one player is not in its lost state; with no players it
		// stays false.
		foreach (var item in App.Ins.PlayerMgr.GetAllPlayerInfo().Values)
		{
			if (!item.GetIsLostTime()) tracked = true;
		}

		// When tracked, the side moves to the subclass's sideHidePos, otherwise to (0, 960). In
		// the other branch the side also stays at (0, 960) while the effect list is open.
		if (flag_effect)
		{
			side.anchoredPosition = tracked ? sideHidePos : new Vector2(0, 960);
		}
		else
	{
			effect.gameObject.SetActive(setting.effect);
			p.gameObject.SetActive(!tracked && !setting.effect);
			side.anchoredPosition = tracked && !setting.effect ? sideHidePos : new Vector2(0, 960);
		}
	}

	public override void OnHide()
	{
		base.OnHide();
		setting.onTimeDown -= OnTimeDown;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		//销毁cell对象
		for (int i = 0; i < cells.Count; i++)
		{
			cellPool.Store(cells[i]);
		}
		cellPool.Dispose();
	}

	public void SwitchType(int type)
	{
		//销毁cell对象
		for (int i = 0; i < cells.Count; i++)
		{
			// Every current cell returns to the pool before the list is rebuilt for the new type.
			cellPool.Store(cells[i]);
		}
		cells.Clear();
		//创建cell对象
		List<PlayerEffectConfig> configs = App.Ins.CfgMgr.PlayerEffects;
		for (int i = 0; i < configs.Count; i++)
		{
			if (configs[i].Type == type)
			{
				// The closure checks setting.type at click time. Clicking the config that is
				// already selected clears it (null) both in the list and on the renderer, and any
				// other config replaces the selection.
				Action<PlayerEffectConfig> onClick = (cfg) =>
				{
					if (setting.type == 0)
					{
						bool isSelect = setting.head != null && setting.head == cfg;
						Select(0, isSelect ? null : cfg);
						App.Ins.PlayerRenderer.SetHead(isSelect ? null : cfg);
					}
					else
					{
						bool isSelect = setting.skeleton != null && setting.skeleton == cfg;
						Select(1, isSelect ? null : cfg);
						App.Ins.PlayerRenderer.SetSkeleton(isSelect ? null : cfg);
					}
				};
				EffectCell cell = cellPool.New(cellParent, configs[i], onClick);
				cells.Add(cell);
			}
		}
		// Stored after the rebuild; the click handlers read it when clicked.
		setting.type = type;
	}
	public void Select(int type, PlayerEffectConfig cfg)
	{
		for (int i = 0; i < cells.Count; i++)
		{
			// Matching is by reference, and a null cfg leaves every cell deselected. Type 0 stores
			// into head and any other type into skeleton.
			if (cfg != null && cells[i].cfg == cfg)
			{
				cells[i].OnSelect();
			}
			else
			{
				cells[i].OnDeselect();
			}
		}
		if (type == 0)
		{
			setting.head = cfg;
		}
		else
		{
			setting.skeleton = cfg;
		}
	}

	public void OpenRecordCtrl(bool open)
	{
		// Exactly one of the record button and the record control is shown, and the choice is kept
		// in setting for the next OnShow.
		record.SetActive(!open);
		recordCtrl.SetActive(open);
		setting.recordCtrl = open;
	}
	public void OpenRecord(bool open)
	{
		setting.record = open;
		recordOn.SetActive(open);
		recordOf.SetActive(!open);
	}

}
