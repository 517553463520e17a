// Stand-in for the Annosoft lipsync SDK's FaceDriver (global namespace), with the game's own AudioProxy overload: playback state only.
// Compiled into the Game assembly (it names the game's AudioProxy).
using UnityEngine;

/// <summary>Drives a face from audio and its annotation; faces are not animated here, only whether it is playing is kept.</summary>
public class FaceDriver : MonoBehaviour
{
    AudioSource source;
    AudioProxy proxy;

    /// <summary>True while the audio it follows is playing.</summary>
    public bool isPlaying => proxy != null ? proxy.isPlaying : source && source.isPlaying;

    public void Play(AudioSource audioSource, AudioClip clip, TextAsset anno)
    {
        Stop();
        source = audioSource;
        if (source) { source.clip = clip; source.Play(); }
    }

    /// <summary>Follows sound already playing elsewhere (a Wwise utterance).</summary>
    public void Play(AudioProxy audio, TextAsset anno)
    {
        Stop();
        proxy = audio;
    }

    /// <summary>Stops its own audio source; a followed utterance is only let go.</summary>
    public void Stop()
    {
        if (source) source.Stop();
        source = null;
        proxy = null;
    }
}
