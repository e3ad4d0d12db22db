// Stand-in for the audio toolkit (AudioController, global namespace): categories with volumes, audio
// items by ID, and the objects of what is "playing". Nothing is heard: a played item is playing
// only while it loops (or is the music) until it is stopped; others end at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A MonoBehaviour of which one instance is expected in the scene.</summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static bool DoesInstanceExist()
    {
        return Object.FindObjectOfType<T>() != null;
    }
}

/// <summary>A named group of audio items sharing a volume.</summary>
public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
}

/// <summary>A sound known by ID.</summary>
public class AudioItem
{
    public enum LoopMode
    {
        DoNotLoop,
        LoopSubitem,
    }

    public string Name;
    public AudioClip Clip;
    public AudioCategory Category;
    public LoopMode Loop = LoopMode.DoNotLoop;
    public bool DestroyOnLoad = true;
}

/// <summary>One playing of an audio item.</summary>
public class AudioObject
{
    internal AudioItem item;

    public float pitch = 1f;

    public string audioID { get { return item.Name; } }

    /// <summary>Nothing is heard, so a clip lasts no time.</summary>
    public float clipLength { get { return 0f; } }

    /// <summary>Nothing is heard, so there is no volume to fade.</summary>
    public void FadeIn(float fadeInTime)
    {
    }
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    private static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
    private static readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();
    private static readonly List<AudioObject> playing = new List<AudioObject>();
    private static AudioObject currentMusic;

    /// <summary>The category of that name, made the first time it is asked for.</summary>
    public static AudioCategory GetCategory(string name)
    {
        AudioCategory category;
        if (!categories.TryGetValue(name, out category)) categories[name] = category = new AudioCategory { Name = name };
        return category;
    }

    public static float GetCategoryVolume(string name)
    {
        return GetCategory(name).Volume;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        GetCategory(name).Volume = volume;
    }

    public static AudioItem AddToCategory(AudioCategory category, AudioClip clip, string audioID)
    {
        AudioItem item = new AudioItem { Name = audioID, Clip = clip, Category = category };
        items[audioID] = item;
        return item;
    }

    public static bool RemoveAudioItem(string audioID)
    {
        return items.Remove(audioID);
    }

    /// <summary>Null when no item has that ID.</summary>
    public static AudioObject Play(string audioID)
    {
        return Play(audioID, 1f, 0f);
    }

    public static AudioObject Play(string audioID, float volume, float delay = 0f)
    {
        AudioItem item;
        if (!items.TryGetValue(audioID, out item)) return null;
        AudioObject audio = new AudioObject { item = item };
        if (item.Loop != AudioItem.LoopMode.DoNotLoop) playing.Add(audio);
        return audio;
    }

    /// <summary>Replaces the current music, which plays until stopped.</summary>
    public static AudioObject PlayMusic(string audioID, float volume, float delay)
    {
        AudioItem item;
        if (!items.TryGetValue(audioID, out item)) return null;
        StopMusic(0f);
        currentMusic = new AudioObject { item = item };
        playing.Add(currentMusic);
        return currentMusic;
    }

    public static AudioObject GetCurrentMusic()
    {
        return currentMusic;
    }

    public static bool IsPlaying(string audioID)
    {
        return playing.Any(a => a.audioID == audioID);
    }

    public static List<AudioObject> GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio = false)
    {
        return playing.Where(a => a.item.Category != null && a.item.Category.Name == categoryName).ToList();
    }

    public static bool StopMusic(float fadeOut)
    {
        if (currentMusic == null) return false;
        playing.Remove(currentMusic);
        currentMusic = null;
        return true;
    }

    public static void StopCategory(string categoryName, float fadeOut = 0f)
    {
        foreach (AudioObject audio in GetPlayingAudioObjectsInCategory(categoryName)) Stop(audio);
    }

    public static void StopAll(float fadeOut)
    {
        foreach (AudioObject audio in playing.ToList()) Stop(audio);
    }

    private static void Stop(AudioObject audio)
    {
        playing.Remove(audio);
        if (audio == currentMusic) currentMusic = null;
    }
}
