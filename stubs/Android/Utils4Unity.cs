// Stands in for the phone's Java utility class: storage and memory sizes, the APK installer and the network check.
using System.IO;
using System.Net.NetworkInformation;
using UnityEngine;

namespace com.vallanix.skeleton
{
    public static class Utils4Unity
    {
        public static long getTotalSize()
        {
            return Disk().TotalSize;
        }

        public static long getAvailableSize()
        {
            return Disk().AvailableFreeSpace;
        }

        public static long getInternalMemorySize()
        {
            return MemInfo("MemTotal:");
        }

        public static long getAvailableInternalMemorySize()
        {
            return MemInfo("MemAvailable:");
        }

        public static void installApk(object activity, string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No APK to install", path);
            }
            Debug.Log("Phone installApk " + path + " " + new System.IO.FileInfo(path).Length + " bytes");
        }

        public static bool isNetworkAvalible(object activity)
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        static DriveInfo Disk()
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(".")));
        }

        /// <summary>A /proc/meminfo line such as "MemTotal: 16318372 kB", in bytes.</summary>
        static long MemInfo(string key)
        {
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                if (line.StartsWith(key))
                {
                    string[] parts = line.Substring(key.Length).Trim().Split(' ');
                    return long.Parse(parts[0]) * 1024;
                }
            }
            return -1;
        }
    }
}
