// Stand-in for Futile's FSoundManager (Futile 2D framework): there is no audio; playing a sound
// prints `sound: <name>` and playing music prints `music: <name>` to Console.Out, unless muted.
// Looping sounds on a dedicated source are remembered (volume, pitch) until stopped.
using System;
using System.Collections.Generic;

public static class FSoundManager
{
    /// <summary>
    /// A looping or dedicated sound that keeps playing until stopped.
    /// </summary>
    private class DedicatedSound
    {
        public float volume;
        public float pitch = 1f;
    }

    private static bool _isMuted = false;
    private static readonly Dictionary<string, DedicatedSound> _dedicatedSounds = new Dictionary<string, DedicatedSound>();

    /// <summary>
    /// While muted nothing is printed.
    /// </summary>
    public static bool isMuted
    {
        get { return _isMuted; }
        set { _isMuted = value; }
    }

    public static void PlaySound(string resourceName)
    {
        PlaySound(resourceName, 1f, false, false);
    }

    public static void PlaySound(string resourceName, float volume)
    {
        PlaySound(resourceName, volume, false, false);
    }

    /// <summary>
    /// A looping or dedicated sound gets its own source, found again by name for its pitch, volume
    /// fade or stop; playing it again while it plays only changes its volume (nothing printed).
    /// </summary>
    public static void PlaySound(string resourceName, float volume, bool loop, bool dedicatedSource)
    {
        if (dedicatedSource || loop)
        {
            DedicatedSound sound;
            if (_dedicatedSounds.TryGetValue(resourceName, out sound))
            {
                sound.volume = volume;
                return;
            }
            sound = new DedicatedSound();
            sound.volume = volume;
            _dedicatedSounds[resourceName] = sound;
        }
        if (!_isMuted) Console.Out.WriteLine("sound: " + resourceName);
    }

    /// <summary>
    /// Stops a dedicated sound (after fading out over fadeDuration seconds on a real device).
    /// </summary>
    public static void StopSound(string resourceName, float fadeDuration = 0f)
    {
        _dedicatedSounds.Remove(resourceName);
    }

    public static void FadeToSound(string resourceName, float volume, float duration)
    {
        DedicatedSound sound;
        if (_dedicatedSounds.TryGetValue(resourceName, out sound)) sound.volume = volume;
    }

    public static void ChangeDedicatedSourcePitch(string resourceName, float pitch)
    {
        DedicatedSound sound;
        if (_dedicatedSounds.TryGetValue(resourceName, out sound)) sound.pitch = pitch;
    }

    public static void PlayMusic(string resourceName)
    {
        PlayMusic(resourceName, 1f, true, true);
    }

    public static void PlayMusic(string resourceName, float volume, bool loop, bool shouldRestartIfSameSongIsAlreadyPlaying)
    {
        if (!_isMuted) Console.Out.WriteLine("music: " + resourceName);
    }

    /// <summary>
    /// Forgets the playing dedicated sounds; Futile.Init calls it.
    /// </summary>
    internal static void StopAllDedicatedSounds()
    {
        _dedicatedSounds.Clear();
    }

    /// <summary>
    /// Called when the application gets the focus back; with no audio there is nothing to resume.
    /// </summary>
    public static void OnApplicationFocus()
    {
    }
}
