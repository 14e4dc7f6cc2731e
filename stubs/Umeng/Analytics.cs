// Stands in for the Umeng analytics SDK: each call logs one line instead of sending it.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Debug.Log("Umeng StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }

        public static void SetLogEnabled(bool value)
        {
            Debug.Log("Umeng SetLogEnabled " + value);
        }

        public static void SetLogEncryptEnabled(bool value)
        {
            Debug.Log("Umeng SetLogEncryptEnabled " + value);
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            Debug.Log("Umeng Event " + eventId + " " + JsonConvert.SerializeObject(attributes));
        }

        public static void onPause()
        {
            Debug.Log("Umeng onPause");
        }

        public static void onResume()
        {
            Debug.Log("Umeng onResume");
        }

        public static void onKillProcess()
        {
            Debug.Log("Umeng onKillProcess");
        }
    }
}
