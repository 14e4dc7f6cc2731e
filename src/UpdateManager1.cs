/*
 * Syncs asset bundle files from a remote root into persistent storage. ResProcedure runs the steps
 * in order. It copies the manifest packaged in streaming assets, fetches and parses the remote
 * manifest, and parses the local copy. It then lists the files whose path is missing locally or
 * whose md5 differs, and downloads those one at a time. Manifests are text lines of the form
 * path|md5. The shared lists remotes, locals and downloads are filled by these steps, and only
 * downloads is emptied again.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class UpdateManager1
{
    public List<FileInfo> remotes = new List<FileInfo>();
    public List<FileInfo> locals = new List<FileInfo>();
    public List<FileInfo> downloads = new List<FileInfo>();

    /// <summary>
    /// Root URL of the remote resources, where AssetBundles/files.txt and the listed files are.
    /// </summary>
    public string root = "/";

    public IEnumerator ResProcedure()
    {
        // Each run overwrites the persistent manifest with the packaged one, so the local list
        // read below is always the packaged list.
        yield return InitLocalResManifest();
        yield return GetRemoteResManifest();
        GetLocalResManifest();
        CheckResManifest();
        yield return DownloadRes();
    }

    public static string StreamingAssetsPathProtocol
    {
        // Together with StreamingAssetsPath, this forms a jar URL into the assets folder of the
        // Android package, which WWW can read.
        get
        {
            return "jar:file://";
        }
    }

    public static string StreamingAssetsPath
    {
        get
        {
            return Application.dataPath + "!/assets";
        }
    }

    public IEnumerator InitLocalResManifest()
    {
        WWW www = new WWW(StreamingAssetsPathProtocol + StreamingAssetsPath + "/AssetBundles/files.txt");
        yield return www;
        Directory.CreateDirectory(Application.persistentDataPath + "/AssetBundles");
        File.WriteAllText(Application.persistentDataPath + "/AssetBundles/files.txt", www.text);
    }

    public IEnumerator GetRemoteResManifest()
    {
        UnityWebRequest req = UnityWebRequest.Get(root + "AssetBundles/files.txt");
        yield return req.SendWebRequest();

        // Carriage returns are stripped and blank lines dropped, so either line ending parses the
        // same way; each line needs a '|', otherwise str[1] throws.
        string[] content = req.downloadHandler.text.Replace("\r", "").Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        req.Dispose();
        foreach (var f in content)
        {
            var str = f.Split('|');
            remotes.Add(new FileInfo()
            {
                path = str[0],
                md5 = str[1]
            });
        }
    }

    public void GetLocalResManifest()
    {
        string[] content = File.ReadAllText(Application.persistentDataPath + "/AssetBundles/files.txt").Replace("\r", "").Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var f in content)
        {
            var str = f.Split('|');
            locals.Add(new FileInfo()
            {
                path = str[0],
                md5 = str[1]
            });
        }
    }

    public void CheckResManifest()
    {
        // Compares every remote entry with every local entry. A matching path with a different md5
        // is queued once for each local line it matches; a remote path with no local match is
        // queued once. Files listed only locally are left alone.
        for (var i = 0; i < remotes.Count; i ++)
        {
            var found = false;

            for (var j = 0; j < locals.Count; j++)
            {
                if (remotes[i].path == locals[j].path)
                {
                    found = true;
                    if (remotes[i].md5 != locals[j].md5)
                    {
                        downloads.Add(remotes[i]);
                    }
                }
            }

            if (!found)
            {
                downloads.Add(remotes[i]);
            }
        }
    }

    public IEnumerator DownloadRes()
    {
        while (downloads.Count > 0)
        {
            // Always works on the head of the list and removes it only after the file is written,
            // so the list holds exactly the files still to fetch.
            var file = Application.persistentDataPath + "/AssetBundles/" + downloads[0].path;
            UnityWebRequest req = UnityWebRequest.Get(root + "AssetBundles/" + downloads[0].path);
            yield return req.SendWebRequest();
            // Creates any subfolders named in the entry's path before the bytes are written.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, req.downloadHandler.data);
            req.Dispose();
            downloads.RemoveAt(0);
        }

        yield return null;
    }
}

public class FileInfo
{
    public string path;
    public string md5;
}
