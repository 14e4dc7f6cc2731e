// Stands in for the phone's Java helper that finds the TV box on the Wi-Fi, connects to it and reports back through a listener.
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json;
using UnityEngine;

namespace com.vallanix.skeleton
{
    public class ImiUDPGameSearcherHelper
    {
        /// <summary>The listener interface; ImiPhone's proxy names it.</summary>
        public interface OnImiUDPGameMessageListener { }

        /// <summary>A TV box on the LAN, as the host sets it up.</summary>
        public class TvBox
        {
            public string name;
            public string package;
            public string ip;
            public int port;
            public bool accept = true;
        }

        // What the host sets: permission code (0 granted; 1 camera, 2 storage, 3 microphone missing),
        // Wi-Fi state and the TV boxes on the LAN.
        public static int permissionCode = 0;
        public static bool wifiEnabled = true;
        public static bool wifiConnected = true;
        public static List<TvBox> boxes = new List<TvBox>();

        static ImiUDPGameSearcherHelper instance = new ImiUDPGameSearcherHelper();

        public static ImiUDPGameSearcherHelper Instance()
        {
            return instance;
        }

        /// <summary>Puts the host state and the helper back as at start.</summary>
        public static void Reset()
        {
            permissionCode = 0;
            wifiEnabled = true;
            wifiConnected = true;
            boxes.Clear();
            instance.listener = null;
            instance.searching = false;
            instance.found.Clear();
            instance.rotation = 0;
        }

        /// <summary>The TV side calls a listener method by name, e.g. TvCall("onError", 2, "lost").</summary>
        public static void TvCall(string method, params object[] args)
        {
            AndroidJavaProxy l = instance.listener;
            if (l == null)
            {
                Debug.Log("Phone no listener for " + method);
                return;
            }
            l.Invoke(method, args);
        }

        AndroidJavaProxy listener;
        bool searching;
        List<TvBox> found = new List<TvBox>();

        public int rotation;

        public void Start(object activity, AndroidJavaProxy listener)
        {
            this.listener = listener;
            Debug.Log("Phone Start");
            listener.Invoke("onPermissionRequested", new object[0]);
        }

        public void Stop()
        {
            searching = false;
            Debug.Log("Phone Stop");
        }

        public void Quit()
        {
            Debug.Log("Phone Quit");
            Application.Quit();
        }

        public void StartSearch(object activity)
        {
            searching = true;
            Debug.Log("Phone StartSearch");
        }

        public void StartSearch255Only(object activity)
        {
            searching = true;
            Debug.Log("Phone StartSearch255Only");
        }

        public string StopSearch()
        {
            found = new List<TvBox>();
            if (searching && wifiEnabled && wifiConnected)
            {
                found.AddRange(boxes);
            }
            searching = false;
            var list = new List<object>();
            foreach (TvBox b in found)
            {
                list.Add(new { gameProviderIP = b.ip, gameProviderPort = b.port, gameName = b.name, gamePkgName = b.package });
            }
            Debug.Log("Phone StopSearch found " + found.Count);
            return JsonConvert.SerializeObject(list);
        }

        public void ConnectProvider(int index)
        {
            if (index >= 0 && index < found.Count && found[index].accept)
            {
                Debug.Log("Phone ConnectProvider " + found[index].ip + ":" + found[index].port);
                listener.Invoke("onConnect", new object[0]);
            }
            else
            {
                string ip = index >= 0 && index < found.Count ? found[index].ip : "";
                Debug.Log("Phone ConnectProvider " + index + " refused " + ip);
                listener.Invoke("onNotconnect", new object[] { ip });
            }
        }

        public void DisconnectProvider()
        {
            Debug.Log("Phone DisconnectProvider");
        }

        public bool IsWifiConnected(object activity)
        {
            return wifiConnected;
        }

        public bool IsWifiEnabled(object activity)
        {
            return wifiEnabled;
        }

        public int CheckPermissions(object activity)
        {
            return permissionCode;
        }

        public void OpenWifiActivity(object activity)
        {
            Debug.Log("Phone OpenWifiActivity");
        }

        public void OpenGallery(object activity)
        {
            Debug.Log("Phone OpenGallery");
        }

        public void ScanGallery(object activity, string path)
        {
            Debug.Log("Phone ScanGallery " + path);
        }

        public void Draw(byte[] buff, int width, int height)
        {
            Debug.Log("Phone Draw " + width + "x" + height + " " + buff.Length + " bytes");
        }

        public void StartRecord()
        {
            Debug.Log("Phone StartRecord");
        }

        public void StopRecord()
        {
            Debug.Log("Phone StopRecord");
        }

        public string getIp(object activity)
        {
            UnicastIPAddressInformation a = FirstAddress();
            return a == null ? "127.0.0.1" : a.Address.ToString();
        }

        public string getMask(object activity)
        {
            UnicastIPAddressInformation a = FirstAddress();
            return a == null ? "255.255.255.0" : a.IPv4Mask.ToString();
        }

        static UnicastIPAddressInformation FirstAddress()
        {
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.OperationalStatus != OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation a in n.GetIPProperties().UnicastAddresses)
                {
                    if (a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
                    {
                        return a;
                    }
                }
            }
            return null;
        }

        public string getLocalAreaIpListJson(string ip, string mask)
        {
            return getLocalAreaIpListJson(ip, mask, false, true);
        }

        public string getLocalAreaIpListJson(string ip, string mask, bool containParamIp)
        {
            return getLocalAreaIpListJson(ip, mask, containParamIp, true);
        }

        /// <summary>The addresses of ip's subnet; containParamIp keeps ip itself, ignoreFirstAndLastIp drops the network and broadcast addresses.</summary>
        public string getLocalAreaIpListJson(string ip, string mask, bool containParamIp, bool ignoreFirstAndLastIp)
        {
            uint self = ToUInt(ip);
            uint m = ToUInt(mask);
            long first = self & m;
            long last = first | ~m;
            var list = new List<string>();
            for (long a = first; a <= last; a++)
            {
                if (ignoreFirstAndLastIp && (a == first || a == last))
                {
                    continue;
                }
                if (!containParamIp && a == self)
                {
                    continue;
                }
                uint v = (uint)a;
                list.Add((v >> 24) + "." + ((v >> 16) & 255) + "." + ((v >> 8) & 255) + "." + (v & 255));
            }
            return JsonConvert.SerializeObject(list);
        }

        static uint ToUInt(string address)
        {
            byte[] b = IPAddress.Parse(address).GetAddressBytes();
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }
    }
}
