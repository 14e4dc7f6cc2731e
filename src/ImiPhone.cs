/*
 * Forwards calls from Unity to a Java helper object on Android and turns the helper's callbacks
 * into app-wide messages. Start looks up the current activity and the helper object, keeps both in
 * static fields shared by every ImiPhone, and starts the helper with a new listener proxy. The
 * other methods call the helper only when it was found, and without it they do nothing or return
 * 0, false, an empty string or an empty list. Search results and IP ranges arrive as JSON strings
 * and are parsed with Newtonsoft.Json. The nested listener defers each callback through
 * App.Ins.Mono.Call, which updates App.Ins.Phone state and broadcasts on App.Ins.Msg.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Android SDK 网络手机
/// </summary>
public class ImiPhone
{
    /// <summary>
    /// Static and shared by all instances; Start looks these up only while the helper is null.
    /// </summary>
    static AndroidJavaObject searcherHelper;
    static AndroidJavaObject activityContext;

    /// <summary>
    /// Set by the listener's onPermissionRequested callback, and nothing in this class clears it.
    /// </summary>
    public bool permissionRequested = false;
    /// <summary>
    /// Set true by onConnect and false by onDisconnect, onNotconnect, onError and
    /// DisconnectProvider; all of these write through App.Ins.Phone, which is not necessarily this
    /// instance.
    /// </summary>
    public bool connected = false;
    /// <summary>
    /// Log
    /// </summary>
    public List<string> Logs = new List<string>();
    /// <summary>
    /// 初始化，初始化完成接受广播 ImiPhoneMsg.Connect
    /// 异常接受广播 ImiPhoneMsg.Catch {code}
    /// 游戏连接断开接受广播 ImiPhoneMsg.Disconnect
    /// </summary>
    public void Start()
    {
        if (searcherHelper == null)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // Most helper calls take this activity as their context argument.
                activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            using (AndroidJavaClass jc = new AndroidJavaClass("com.vallanix.skeleton.ImiUDPGameSearcherHelper"))
            {
                if (jc != null)
                {
                    // The helper object comes from its static Instance method; if that yields
                    // null, every later helper call is skipped.
                    searcherHelper = jc.CallStatic<AndroidJavaObject>("Instance");
                }
            }
        }

        if (searcherHelper != null)
        {
            // Each Start call starts the helper again with a fresh listener, even when the helper
            // is already cached.
            searcherHelper.Call("Start", activityContext, new OnImiUDPGameMessageListener());
            Debug.Log("ImiPhone Start");
        }
    }

    /// <summary>
    /// 开始录像
    /// </summary>
    public void StartRecord()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("StartRecord");
            Debug.Log("ImiPhone StartRecord");
        }
    }

    /// <summary>
    /// 结束录像
    /// </summary>
    public void StopRecord()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("StopRecord");
            Debug.Log("ImiPhone StopRecord");
        }
    }

    /// <summary>
    /// 旋转
    /// </summary>
    public int Rotation
    {
        get
        {
            if (searcherHelper != null)
            {
                // Reads the Java field rotation on each access and logs a line; returns 0 when the
                // helper is missing.
                int rotation = searcherHelper.Get<int>("rotation");

                Debug.Log("ImiPhone Rotation");

                return rotation;
            }

            return 0;
        }
    }

    /// <summary>
    /// 退出所有游戏，回到引导界面
    /// </summary>
    public void Quit()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("Quit");
            Debug.Log("ImiPhone Quit");
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void Stop()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("Stop");
            Debug.Log("ImiPhone Stop");
        }
    }

    /// <summary>
    /// 开始扫描游戏
    /// </summary>
    public void StartSearch()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("StartSearch", activityContext);
            Debug.Log("ImiPhone StartSearch");
        }
    }

    /// <summary>
    /// 开始扫描游戏255 only
    /// </summary>
    public void StartSearch255Only()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("StartSearch255Only", activityContext);
            Debug.Log("ImiPhone StartSearch255Only");
        }
    }

    /// <summary>
    /// 结束扫描游戏
    /// </summary>
    public List<GameProvider> StopSearch()
    {
        if (searcherHelper != null)
        {
            // The helper returns the found games as a JSON array whose keys are mapped onto
            // GameProvider's fields.
            var result = searcherHelper.Call<string>("StopSearch");
            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<GameProvider>>(result);
            Debug.Log("ImiPhone StopSearch " + list);
            return list;
        }
        return new List<GameProvider>();
    }

    /// <summary>
    /// 连接游戏
    /// </summary>
    public void ConnectProvider(int providerId)
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("ConnectProvider", providerId);
            Debug.Log("ImiPhone ConnectProvider " + providerId);
        }
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public void DisconnectProvider()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("DisconnectProvider");
            Debug.Log("ImiPhone DisconnectProvider");
        }
        // connected is cleared on App.Ins.Phone even when no helper exists.
        App.Ins.Phone.connected = false;
    }

    /// <summary>
    /// 检测wifi是否连接
    /// </summary>
    public bool IsWifiConnected()
    {
        if (searcherHelper != null)
        {
            var result = searcherHelper.Call<bool>("IsWifiConnected", activityContext);
            Debug.Log("ImiPhone IsWifiConnected");
            return result;
        }
        return false;
    }

    /// <summary>
    /// 检测wifi是否打开
    /// </summary>
    public bool IsWifiEnabled()
    {
        if (searcherHelper != null)
        {
            var result = searcherHelper.Call<bool>("IsWifiEnabled", activityContext);
            Debug.Log("ImiPhone IsWifiEnabled");
            return result;
        }
        return false;
    }

    /// <summary>
    /// 请求权限
    /// </summary>
    public int CheckPermissions()
    {
        if (searcherHelper != null)
        {
            // Passes the helper's integer result through unchanged; 0 here means only that there
            // is no helper.
            var result = searcherHelper.Call<int>("CheckPermissions", activityContext);
            Debug.Log("ImiPhone CheckPermissions");
            return result;
        }
        return 0;
    }

    /// <summary>
    /// 打开设置wifi
    /// </summary>
    public void OpenWifiActivity()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("OpenWifiActivity", activityContext);
            Debug.Log("ImiPhone OpenWifiActivity");
        }
    }

    /// <summary>
    /// 打开相册
    /// </summary>
    public void OpenGallery()
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("OpenGallery", activityContext);
        }
    }

    /// <summary>
    /// 保存到相册
    /// </summary>
    public void ScanGallery(string path)
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("ScanGallery", activityContext, path);
        }
    }

    public void Draw(byte[] buff, int width, int height)
    {
        if (searcherHelper != null)
        {
            searcherHelper.Call("Draw", buff, width, height);
        }
    }

    /// <summary>
    /// 获得ip
    /// </summary>
    public string GetIP()
    {
        if (searcherHelper != null)
        {
            var result = searcherHelper.Call<string>("getIp", activityContext);
            return result;
        }
        return "";
    }

    /// <summary>
    /// 获得子网掩码
    /// </summary>
    public string GetMask()
    {
        if (searcherHelper != null)
        {
            var result = searcherHelper.Call<string>("getMask", activityContext);
            return result;
        }
        return "";
    }

    /// <summary>
    /// 获取当前活动IP所在的局域网IP范围
    /// </summary>
    public List<string> GetLocalAreaIPList(string ip, string mask)
    {
        if (searcherHelper != null)
        {
            // All three overloads call the same Java method with two, three or four arguments, so
            // the Java side picks its overload by argument count; its JSON array of strings
            // becomes the list.
            var result = searcherHelper.Call<string>("getLocalAreaIpListJson", ip, mask);
            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(result);
            return list;
        }
        return new List<string>();
    }

    /// <summary>
    /// 获取当前活动IP所在的局域网IP范围
    /// </summary>
    public List<string> GetLocalAreaIPList(string ip, string mask, bool containParamIp)
    {
        if (searcherHelper != null)
        {
            var result = searcherHelper.Call<string>("getLocalAreaIpListJson", ip, mask, containParamIp);
            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(result);
            return list;
        }
        return new List<string>();
    }

    /// <summary>
    /// 获取当前活动IP所在的局域网IP范围
    /// </summary>
    public List<string> GetLocalAreaIPList(string ip, string mask, bool containParamIp, bool ignoreFirstAndLastIp)
    {
        if (searcherHelper != null)
        {
            var result = searcherHelper.Call<string>("getLocalAreaIpListJson", ip, mask, containParamIp, ignoreFirstAndLastIp);
            var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(result);
            return list;
        }
        return new List<string>();
    }

    /// <summary>
    /// 播放器信息广播
    /// </summary>
    public class OnImiUDPGameMessageListener : AndroidJavaProxy
    {
        /// <summary>
        /// Codes the Java side passes to onError; only the range from ERROR_RECEIVE_LAUNCH to
        /// ERROR_PROCESS_RUN changes behaviour here.
        /// </summary>
        public const int ERROR_RECEIVE_LAUNCH = 0;
        public const int ERROR_PROCESS_LAUNCH = 1;
        public const int ERROR_RECEIVE_RUN = 2;
        public const int ERROR_PROCESS_RUN = 3;
        public const int ERROR_BROADCAST_LAUNCH = 4;
        public const int ERROR_BROADCAST_RUN = 5;
        public const int ERROR_BROADCAST_SEND = 6;
        public const int ERROR_BROADCAST_SEND_255 = 7;
        public const int ERROR_PROCESS_SEND = 8;

        /// <summary>
        /// The base name is the Java listener interface; AndroidJavaProxy dispatches each Java
        /// callback to the C# method of the same name, so these lowercase method names must match
        /// that interface.
        /// </summary>
        public OnImiUDPGameMessageListener() : base("com.vallanix.skeleton.ImiUDPGameSearcherHelper$OnImiUDPGameMessageListener")
        {

        }

        void onPlayerInfo(bool exist)
        {
            // Each callback defers its work through App.Ins.Mono.Call, and the callback argument
            // becomes the broadcast payload.
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnPlayerInfo " + exist);
                App.Ins.Msg.Broadcast(ImiPhoneMsg.PlayerInfo.ToString(), exist);
            });

        }

        void onCalorie(int calorie)
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnCalorie " + calorie);
                App.Ins.Msg.Broadcast(ImiPhoneMsg.Calorie.ToString(), calorie);
            });
        }

        void onConnect()
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnConnect");
                App.Ins.Msg.Broadcast(ImiPhoneMsg.Connect.ToString());
                App.Ins.Phone.connected = true;
                App.Ins.Phone.Logs.Add($"Handler.onConnect");
            });
        }

        void onDisconnect()
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnDisconnect");
                App.Ins.Msg.Broadcast(ImiPhoneMsg.Disconnect.ToString());
                App.Ins.Phone.connected = false;
                App.Ins.Phone.Logs.Add($"Handler.onDisconnect");
            });
        }

        void onNotconnect(string ip)
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnNotconnect");
                App.Ins.Msg.Broadcast(ImiPhoneMsg.Notconnect.ToString(), ip);
                App.Ins.Phone.connected = false;
                App.Ins.Phone.Logs.Add($"Handler.onNotconnect");
            });
        }

        /// <summary>
        /// onEnterGame, onExitGame, onRotation and onStrengthenEffect only log; they broadcast
        /// nothing and change no state.
        /// </summary>
        void onEnterGame()
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnEnterGame");
            });
        }

        void onExitGame()
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnExitGame");
            });
        }

        void onRotation(int rotation)
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnRotation " + rotation);
            });
        }

        void onError(int code, string msg)
        {
            // Codes 0 to 3 stop the helper at once, inside the callback and ahead of the deferred
            // work, while codes 4 to 8 only broadcast. Example: code 2 stops the helper and then
            // broadcasts Catch with 2 and msg, and code 6 only broadcasts.
            if (code >= ERROR_RECEIVE_LAUNCH && code <= ERROR_PROCESS_RUN)
            {
                App.Ins.Phone.Stop();
            }
            // Every error, whether it stopped the helper or not, marks the phone disconnected and
            // appends the message to Logs.
            App.Ins.Mono.Call(() =>
            {
                Debug.LogError("ImiPhone OnError " + code + " " + msg);
                App.Ins.Msg.Broadcast(ImiPhoneMsg.Catch.ToString(), code, msg);
                App.Ins.Phone.connected = false;
                App.Ins.Phone.Logs.Add($"Handler.onError:{msg}");
            });
        }

        void onStrengthenEffect(bool strengthen)
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone OnStrengthenEffect " + strengthen);
            });
        }

        void onPermissionRequested()
        {
            App.Ins.Mono.Call(() =>
            {
                Debug.Log("ImiPhone onPermissionRequested");
                // The flag is set before the broadcast, so handlers of PermissionRequested already
                // see it as true.
                App.Ins.Phone.permissionRequested = true;
                App.Ins.Msg.Broadcast(ImiPhoneMsg.PermissionRequested.ToString());
            });
        }
    }

}

/// <summary>
/// Filled by Newtonsoft.Json from the JSON in StopSearch, so the field names must match the keys
/// the helper emits.
/// </summary>
public class GameProvider
{
    public string gameProviderIP;
    public int gameProviderPort;
    public string gameName;
    public string gamePkgName;
}
