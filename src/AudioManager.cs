/*
 * Plays one-shot sounds and looping music, each on its own new GameObject with an AudioSource, and
 * loads the clips through App.Ins.ResMgr. A sound is cleaned up by a callback scheduled with its
 * clip length. Music plays until StopMusic is called with the same path, which is the key into
 * musics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AudioManager
{
    public void PlaySound(string path)
    {
        AudioClip audioClip = App.Ins.ResMgr.Load(path, typeof(AudioClip)) as AudioClip;
        GameObject sourceGameObj = new GameObject("Sound : " + Path.GetFileNameWithoutExtension(path));
        AudioSource audioSource = sourceGameObj.AddComponent<AudioSource>();
        audioSource.clip = audioClip;
        audioSource.Play();

        // The callback is handed to Mono.Call together with the clip length in seconds. It
        // destroys the object, unloads the clip, frees unused assets and forces a collection.
        App.Ins.Mono.Call(audioClip.length, () =>
        {
            UnityEngine.Object.Destroy(sourceGameObj);
            App.Ins.ResMgr.Unload(path);
            Resources.UnloadUnusedAssets();
            GC.Collect();
        });
    }

    public Dictionary<string, AudioSource> musics = new Dictionary<string, AudioSource>();

    public void StartMusic(string path)
    {
        AudioSource audioSource;
        // Starting a path that is already in musics does nothing, so one path never plays twice at
        // once.
        if (!musics.TryGetValue(path, out audioSource))
        {
            AudioClip audioClip = App.Ins.ResMgr.Load(path, typeof(AudioClip)) as AudioClip;
            GameObject sourceGameObj = new GameObject("Music : " + Path.GetFileNameWithoutExtension(path));
            audioSource = sourceGameObj.AddComponent<AudioSource>();
            audioSource.clip = audioClip;
            audioSource.loop = true;
            audioSource.Play();

            musics.Add(path, audioSource);
        }
    }

    public void StopMusic(string path)
    {
        AudioSource audioSource;
        if (musics.TryGetValue(path, out audioSource))
        {
            UnityEngine.Object.Destroy(audioSource.gameObject);
            App.Ins.ResMgr.Unload(path);
            Resources.UnloadUnusedAssets();
            GC.Collect();

            musics.Remove(path);
        }
    }
}
