/*
 * Wraps a Java helper class and the current Unity activity so C# can query storage and memory
 * sizes, install an APK and check the network. Init must run first: until it sets androidUtils,
 * each size query returns -1, the install call does nothing and the network check reports true.
 */
using UnityEngine;

public class AndroidUtils
{
    private AndroidJavaClass androidUtils;
    private AndroidJavaObject activityContext;
    public void Init()
    {
        androidUtils = new AndroidJavaClass("com.vallanix.skeleton.Utils4Unity");
        using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // The activity is kept so it can be passed to the Java calls that take it, installApk
            // and isNetworkAvalible.
            activityContext = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    public long GetTotalExternalStorageSize()
    {
        if (androidUtils == null) return -1;
        return androidUtils.CallStatic<long>("getTotalSize");
    }

    public long GetAvailableExternalStorageSize()
    {
        if (androidUtils == null) return -1;
        return androidUtils.CallStatic<long>("getAvailableSize");
    }

    public long GetAvailableInternalMemorySize()
    {
        if (androidUtils == null) return -1;
        return androidUtils.CallStatic<long>("getAvailableInternalMemorySize");
    }

    public long GetInternalMemorySize()
    {
        if (androidUtils == null) return -1;
        return androidUtils.CallStatic<long>("getInternalMemorySize");
    }

    public void InstallApkFromFile(string apkFilePath)
    {
        if (androidUtils == null) return;
        androidUtils.CallStatic("installApk", activityContext, apkFilePath);
    }

    public bool IsNetworkAvalible()
    {
        // Before Init the check answers true, so callers treat the network as available.
        if (androidUtils == null) return true;
        return androidUtils.CallStatic<bool>("isNetworkAvalible", activityContext);
    }
}
