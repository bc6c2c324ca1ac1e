/*
 * Plays effects and music on AudioSources added to one host GameObject, which CheckHost creates
 * when it is missing. An effect reuses the first idle effect source or adds a new one, and an
 * optional per-clip cap drops plays beyond it. Music keeps one source per channel number. Its
 * fades are HOTween tweens whose ids are built from the channel, so a new play or stop can kill a
 * running fade. The static lists are cleared on EngineHost.OnReset and whenever the host has been
 * destroyed, so no source of a dead host is used again.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Effects and music through the engine's audio sources, on one object of its own; clips are
/// made by name when first played. The on/off settings are kept in PlayerPrefs.
/// </summary>
public static class BMSoundHelper
{
    /// <summary>
    /// Read with a default of 1, so music and effects are on until the player turns them off.
    /// </summary>
    private const string ENABLE_BGM_KEY = "BMSoundHelper.EnableBGM";
    private const string ENABLE_SFX_KEY = "BMSoundHelper.EnableSFX";
    private const float FADE_IN_SEC = 0.5f;

    private static GameObject host;
    private static List<AudioSource> sfxSources = new List<AudioSource>();
    private static Dictionary<int, AudioSource> bgmSources = new Dictionary<int, AudioSource>();
    private static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    private static Dictionary<string, int> maxChannels = new Dictionary<string, int>();
    /// <summary>
    /// Shared by every music channel and used as the fade-in target.
    /// </summary>
    private static float volumeBGM = 1f;

    static BMSoundHelper()
    {
        EngineHost.OnReset += Reset;
    }

    public static bool EnableBGM
    {
        get { return PlayerPrefs.GetInt(ENABLE_BGM_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(ENABLE_BGM_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            // Turning music off stops every channel at once, without a fade. Turning it back on
            // restarts nothing.
            if (!value)
            {
                foreach (int channel in bgmSources.Keys)
                {
                    StopBGM(channel, false, 0f);
                }
            }
        }
    }

    public static bool EnableSFX
    {
        get { return PlayerPrefs.GetInt(ENABLE_SFX_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(ENABLE_SFX_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static float VolumeBGM
    {
        get { return volumeBGM; }
        set
        {
            volumeBGM = value;
            foreach (AudioSource source in bgmSources.Values)
            {
                source.volume = value;
            }
        }
    }

    /// <summary>
    /// At most max sources play the clip at once; a Play beyond that is dropped.
    /// </summary>
    public static void SetMaxChannelForClip(string name, int max)
    {
        // The cap counts effect sources only, through Playing. Music channels never count toward
        // it.
        maxChannels[name] = max;
    }

    public static void Play(string name, bool loop = false, float volume = 1f)
    {
        // When effects are off nothing happens, not even host creation.
        if (!EnableSFX)
        {
            return;
        }

        CheckHost();
        int max;
        // For example, with max 2 and two sources already playing the clip, a third Play is
        // dropped.
        if (maxChannels.TryGetValue(name, out max) && Playing(name).Count >= max)
        {
            return;
        }

        AudioSource source = null;
        // The effect source list only grows when every source is busy, and it is only cleared by
        // Reset.
        foreach (AudioSource s in sfxSources)
        {
            if (!s.isPlaying)
            {
                source = s;
                break;
            }
        }
        if (source == null)
        {
            source = host.AddComponent<AudioSource>();
            sfxSources.Add(source);
        }

        source.clip = GetClip(name);
        source.loop = loop;
        source.volume = volume;
        source.Play();
    }

    public static void Stop(string name)
    {
        CheckHost();
        foreach (AudioSource source in Playing(name))
        {
            source.Stop();
        }
    }

    public static void PlayBGM(string name, int channel, bool loop, bool fadeIn)
    {
        if (!EnableBGM)
        {
            return;
        }

        CheckHost();
        AudioSource source;
        // A channel's source is made once and reused, so a new PlayBGM on the same channel
        // replaces its clip.
        if (!bgmSources.TryGetValue(channel, out source))
        {
            source = host.AddComponent<AudioSource>();
            bgmSources[channel] = source;
        }

        // A fade still running on the channel would change or stop the new music.
        HOTween.Kill(BGMTweenId(channel));
        source.clip = GetClip(name);
        source.loop = loop;
        // With fadeIn the volume rises linearly from 0 to volumeBGM over FADE_IN_SEC.
        source.volume = fadeIn ? 0f : volumeBGM;
        source.Play();
        if (fadeIn)
        {
            TweenParms parms = new TweenParms().Prop("volume", volumeBGM).Id(BGMTweenId(channel)).Ease(EaseType.Linear);
            HOTween.To(source, FADE_IN_SEC, parms);
        }
    }

    public static void StopBGM(int channel, bool fadeOut, float fadeSec)
    {
        CheckHost();
        AudioSource source;
        // A channel that never played is ignored.
        if (!bgmSources.TryGetValue(channel, out source))
        {
            return;
        }

        // A running fade is killed first so it cannot keep changing the volume after this stop.
        HOTween.Kill(BGMTweenId(channel));
        if (!fadeOut)
        {
            source.Stop();
            return;
        }
        // The source is stopped only once its volume reaches 0. PlayBGM sets the volume again, so
        // the 0 left behind does not carry over.
        TweenParms parms = new TweenParms().Prop("volume", 0f).Id(BGMTweenId(channel)).Ease(EaseType.Linear).OnComplete(() =>
        {
            source.Stop();
        });
        HOTween.To(source, fadeSec, parms);
    }

    private static List<AudioSource> Playing(string name)
    {
        return sfxSources.FindAll(s => s.isPlaying && s.clip.name == name);
    }

    private static AudioClip GetClip(string name)
    {
        AudioClip clip;
        // A cached clip that has since been destroyed compares equal to null and is made again.
        if (!clips.TryGetValue(name, out clip) || clip == null)
        {
            clip = new AudioClip();
            clip.name = name;
            clips[name] = clip;
        }
        return clip;
    }

    private static string BGMTweenId(int channel)
    {
        // For example, channel 1 gives "BMSoundHelper_BGM1".
        return string.Format("BMSoundHelper_BGM{0}", channel);
    }

    /// <summary>
    /// The sources live on an object of their own; a level load that destroyed it makes a new one.
    /// </summary>
    private static void CheckHost()
    {
        if (host == null)
        {
            // Reset runs first so no source or clip of the destroyed object is reused.
            Reset();
            host = new GameObject("BMSoundHelper");
        }
    }

    private static void Reset()
    {
        // Clearing host makes the next CheckHost build a new object.
        host = null;
        sfxSources.Clear();
        bgmSources.Clear();
        clips.Clear();
    }
}
