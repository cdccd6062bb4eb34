using UnityEngine;

/// <summary>
/// One effect handed out by FxCacheMan. Play runs it for a number of seconds: Update ends it by
/// itself once that time has passed, or Stop ends it earlier.
/// </summary>
public class FxOne : MonoBehaviour
{
    public bool Stable { get; set; }
    public int id { get; set; }
    public float shaderParam { get; set; }
    /// <summary>The length of the last play, in seconds.</summary>
    public float Duration { get; private set; }

    // Set by FxCacheMan: the asset the effect came from and the LOD cost it was counted under.
    internal string path;
    internal int costLevel, costType;

    bool playing, prepare;
    float elapsed;

    public void Play(float duration)
    {
        Play2(duration, false);
    }

    // prepare asks for an effect made ready ahead of its first frame; nothing is simulated here,
    // so the flag is only kept.
    public void Play2(float duration, bool prepare)
    {
        this.prepare = prepare;
        Duration = duration;
        elapsed = 0f;
        playing = true;
    }

    public void Stop()
    {
        playing = false;
    }

    public bool IsPlaying()
    {
        return playing;
    }

    void Update()
    {
        if (playing && (elapsed += Time.deltaTime) >= Duration)
            Stop();
    }
}
