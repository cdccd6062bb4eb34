using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one-shot sounds, at most MaxCount at once: each plays on its own object at its position,
/// which is destroyed when the clip ends; a request while MaxCount play is refused.
/// </summary>
public static class SoundMan
{
    public static int MaxCount = int.MaxValue;
    /// <summary>When each playing sound ends (Time.time).</summary>
    public static readonly List<float> Ends = new List<float>();

    /// <summary>The source playing the clip at path, or null at MaxCount or with no such clip.</summary>
    public static AudioSource Play(string path, Vector3 pos)
    {
        Ends.RemoveAll(end => end <= Time.time);
        if (Ends.Count >= MaxCount) return null;
        AudioClip clip = ResCache.Load(path) as AudioClip;
        if (clip == null) return null;
        GameObject go = new GameObject(clip.name);
        go.transform.position = pos;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        Object.Destroy(go, clip.length);
        Ends.Add(Time.time + clip.length);
        return source;
    }
}
