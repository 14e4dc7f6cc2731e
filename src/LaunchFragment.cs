/*
 * Drives the connect screen: it shows one of three state objects (success, failure, connecting)
 * and moves from the update check to permissions, Wi-Fi and a provider search. OnShow subscribes
 * to phone and update messages and reads three auto flags. AutoFirst is the entry point, called on
 * show, by the PermissionRequested and NoVersion messages, and by the button. Results arrive
 * through OnConnect, OnNotconnect, OnError and OnDisconnect, and with auto_launch a connection
 * replaces the panel with PlayingPanel1. OnHide removes all handlers and stops any search.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LaunchFragment : BaseFragment
{
	List<GameProvider> providers = new List<GameProvider>();
	private GameObject[] states;
	private string[] stateStrs;
	private Text stateTxt;

	private bool auto_connect = false;
	private bool auto_launch = false;
	private bool auto_guide = false;

	Task searchTask;
	float startSearchTime;

	public override string path
	{
		get
		{
			return "Prefabs/Widgets/LaunchFragment";
		}
	}
	public override void OnCreate()
	{
		base.OnCreate();
		states = new GameObject[] {
			transform.Find("success").gameObject,
			transform.Find("failure").gameObject,
			transform.Find("connecting").gameObject
		};
		// The labels line up with the states array by index, so SwitchState(i) shows states[i] and
		// stateStrs[i].
		stateStrs = new string[] { "启动", "连接", "连接中" };
		stateTxt = transform.Find("btn_connect/Text").GetComponent<Text>();

		// A press sets all three flags, so after a manual press a successful connect always
		// launches play and failures go through the panel's guide steps.
		transform.Find("btn_connect").GetComponent<Button>().onClick.AddListener(() => {
			auto_connect = true;
			auto_launch = true;
			auto_guide = true;
			App.Ins.AudioMgr.PlaySound("Audios/clickconnect");
			AutoFirst();
			(panel as MainPanel2).CheckConnectButtonEvent();
		});
	}

	public override void OnShow(params object[] args)
	{
		base.OnShow(args);
		App.Ins.Msg.Add(ImiPhoneMsg.Disconnect.ToString(), OnDisconnect);
		App.Ins.Msg.Add(ImiPhoneMsg.Connect.ToString(), OnConnect);
		App.Ins.Msg.Add<int, string>(ImiPhoneMsg.Catch.ToString(), OnError);
		App.Ins.Msg.Add<string>(ImiPhoneMsg.Notconnect.ToString(), OnNotconnect);
		App.Ins.Msg.Add(UpdateMsg.NoVersion.ToString(), OnNoVersion);
		// Missing arguments default to false; an argument that isn't a boxed bool throws on the
		// cast.
		auto_connect = args.Length > 0 ? (bool)args[0] : false;
		auto_launch = args.Length > 1 ? (bool)args[1] : false;
		auto_guide = args.Length > 2 ? (bool)args[2] : false;
		// If permissions have not been requested yet, the flow waits for the PermissionRequested
		// message, which calls AutoFirst.
		if (App.Ins.Phone.permissionRequested)
		{
			AutoFirst();
		}
		else
		{
			App.Ins.Msg.Add(ImiPhoneMsg.PermissionRequested.ToString(), OnPermissionRequested);
		}
	}
	void OnPermissionRequested()
	{
		AutoFirst();
	}
	public override void OnHide()
	{
		base.OnHide();
		App.Ins.Msg.Remove(ImiPhoneMsg.Disconnect.ToString(), OnDisconnect);
		App.Ins.Msg.Remove(ImiPhoneMsg.Connect.ToString(), OnConnect);
		App.Ins.Msg.Remove<int, string>(ImiPhoneMsg.Catch.ToString(), OnError);
		App.Ins.Msg.Remove<string>(ImiPhoneMsg.Notconnect.ToString(), OnNotconnect);
		App.Ins.Msg.Remove(UpdateMsg.NoVersion.ToString(), OnNoVersion);
		App.Ins.Msg.Remove(ImiPhoneMsg.PermissionRequested.ToString(), OnPermissionRequested);
		if (searchTask != null)
		{
			searchTask.Stop();
		}
		searchTask = null;
		App.Ins.AudioMgr.StopMusic("Audios/connecting");
	}

	void Search()
	{
		// The null check stops repeat calls from starting a second coroutine while one is running;
		// the failure paths and OnHide reset it.
		if (searchTask == null)
		{
			SwitchState(2);
			App.Ins.AudioMgr.StartMusic("Audios/connecting");
			startSearchTime = Time.time;
			App.Ins.Phone.Logs.Clear();
			searchTask = App.Ins.Mono.Call(SearchTask());
		}
	}

	IEnumerator SearchTask()
	{
		// Polls about once a second for five seconds. Each pass takes the results of the running
		// search and restarts the search if none were found; otherwise it connects to the first
		// provider and stops this task.
		while (Time.time - startSearchTime < 5)
		{
			providers = App.Ins.Phone.StopSearch();

			if (providers.Count <= 0)
			{
				App.Ins.Phone.StartSearch();
			}
			else
			{
				App.Ins.Phone.ConnectProvider(0);
				searchTask.Stop();
			}

			yield return new WaitForSeconds(1);
		}
		// Final check after the window: if any provider was found, the first one is connected;
		// otherwise the screen switches to failure and diagnostics are logged.
		providers = App.Ins.Phone.StopSearch();
		if (providers.Count <= 0)
		{
			SwitchState(1);
			providers.Clear();
			App.Ins.AudioMgr.StopMusic("Audios/connecting");
			if (auto_guide)
			{
				(panel as MainPanel2).CheckStep();
			}
			else
			{
				App.Ins.AudioMgr.PlaySound("Audios/connectfailure");
			}
			// Cleared so that the next Search call can start again.
			searchTask = null;

			string ip = App.Ins.Phone.GetIP();
			string mask = App.Ins.Phone.GetMask();
			List<string> ipList = App.Ins.Phone.GetLocalAreaIPList(ip, mask, true, false);
			App.Ins.Phone.Logs.Add("Search.Providers.Count<=0");
			App.Ins.Phone.Logs.Add("IP:" + ip);
			App.Ins.Phone.Logs.Add("Mask:" + mask);
			App.Ins.Phone.Logs.Add("LocalAreaIp.Count:" + ipList.Count);
			Debug.LogError(Newtonsoft.Json.JsonConvert.SerializeObject(App.Ins.Phone.Logs));
			(panel as MainPanel2).CheckTVKPNotConnectEvent();
		}
		else
		{
			App.Ins.Phone.ConnectProvider(0);
		}
	}

	void SwitchState(int index)
	{
		// index must be 0 to 2; afterwards exactly that state object is active.
		for (int i = 0; i < 3; i++)
		{
			states[i].SetActive(i == index);
		}
		stateTxt.text = stateStrs[index];
	}

	void CheckState()
	{
		int code = App.Ins.Phone.CheckPermissions();
		switch (code)
		{
			// Code 0 goes on to the Wi-Fi check. Codes 1 to 3 each show an alert for a different
			// permission whose only button quits. Any other code leaves the state unchanged.
			case 0:
				if (!App.Ins.Phone.IsWifiEnabled() || !App.Ins.Phone.IsWifiConnected())
				{
					SwitchState(1);
					if (auto_guide)
					{
						(panel as MainPanel2).OpenNoWifiDialog();
					}
					(panel as MainPanel2).CheckWIFINotConnectEvent();
				}
				else
				{
					Search();
					(panel as MainPanel2).CheckWIFIConnectedEvent();
				}
				break;
			case 1:
				SwitchState(1);
				new AlertPanelSetting()
					.SetCenterButton("确认", () => App.Ins.Phone.Quit())
					.SetDescribe("请打开相机权限，并重启！", TextAnchor.UpperCenter)
					.SetDirection(AlertPanelDirection.Top)
					.Show();
				break;
			case 2:
				SwitchState(1);
				new AlertPanelSetting()
					.SetCenterButton("确认", () => App.Ins.Phone.Quit())
					.SetDescribe("请打开存储权限，并重启！", TextAnchor.UpperCenter)
					.SetDirection(AlertPanelDirection.Top)
					.Show();
				break;
			case 3:
				SwitchState(1);
				new AlertPanelSetting()
					.SetCenterButton("确认", () => App.Ins.Phone.Quit())
					.SetDescribe("请打开麦克风权限，并重启！", TextAnchor.UpperCenter)
					.SetDirection(AlertPanelDirection.Top)
					.Show();
				break;
			default:
				break;
		}
	}

	void AutoFirst()
	{
		// Nothing happens until the update manager reports done and auto_connect is set. For
		// example, showing with no args leaves auto_connect false, so only the button starts the
		// flow.
		if (App.Ins.UpdateMgr.done && auto_connect)
		{
			if (App.Ins.Phone.connected)
			{
				SwitchState(0);
				if (auto_launch)
				{
					App.Ins.PanelMgr.Destroy(panel);
					App.Ins.PanelMgr.Show<PlayingPanel1>();
				}
			}
			else
			{
				CheckState();
			}
		}
	}

	void OnError(int code, string msg)
	{
		SwitchState(1);
		providers.Clear();
	}
	void OnDisconnect()
	{
		SwitchState(1);
		providers.Clear();
	}
	/// <summary>
	/// Mirrors the failure branch of SearchTask and also adds the target tip to the log.
	/// </summary>
	void OnNotconnect(string tip)
	{
		SwitchState(1);
		providers.Clear();
		App.Ins.AudioMgr.StopMusic("Audios/connecting");
		if (auto_guide)
		{
			(panel as MainPanel2).CheckStep();
		}
		else
		{
			App.Ins.AudioMgr.PlaySound("Audios/connectfailure");
		}
		searchTask = null;

		string ip = App.Ins.Phone.GetIP();
		string mask = App.Ins.Phone.GetMask();
		List<string> ipList = App.Ins.Phone.GetLocalAreaIPList(ip, mask, true, false);
		App.Ins.Phone.Logs.Add("Search.OnNotconnect");
		App.Ins.Phone.Logs.Add("Target:" + tip);
		App.Ins.Phone.Logs.Add("IP:" + ip);
		App.Ins.Phone.Logs.Add("Mask:" + mask);
		App.Ins.Phone.Logs.Add("LocalAreaIp.Count:" + ipList.Count);
		Debug.LogError(Newtonsoft.Json.JsonConvert.SerializeObject(App.Ins.Phone.Logs));
		(panel as MainPanel2).CheckTVKPNotConnectEvent();
	}
	/// <summary>
	/// Gives AutoFirst another chance once the update check reports no new version, since AutoFirst
	/// requires UpdateMgr.done.
	/// </summary>
	void OnNoVersion()
	{
		AutoFirst();
	}
	void OnConnect()
	{
		SwitchState(0);
		App.Ins.AudioMgr.StopMusic("Audios/connecting");
		App.Ins.AudioMgr.PlaySound("Audios/connectsuccess");
		// With auto_launch set, the panel is replaced by PlayingPanel1 right after the success
		// sound.
		if (auto_launch)
		{
			App.Ins.PanelMgr.Destroy(panel);
			App.Ins.PanelMgr.Show<PlayingPanel1>();
		}
		(panel as MainPanel2).CheckTVKPConnectEvent();
	}

}
