using UnityEngine;

/// <summary>
/// Messages of the update check and download, broadcast by UpdateManager.
/// </summary>
public enum UpdateMsg
{
    NewVersion, // 有新版本 {updateLog}
    NoVersion,
    Error,
    Downloading, // {pos, len, speed}
    DownloadComplete,
    DownloadError,
}
