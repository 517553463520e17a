// Stand-in for the Annosoft lipsync SDK's FaceDriverExternalPlayer and FaceDriverFromMic (global namespace): playback state only.
using UnityEngine;

/// <summary>Plays audio with its annotation; faces are not animated. An external file has no player here, so it does not play.</summary>
public class FaceDriverExternalPlayer : MonoBehaviour
{
    AudioSource source;

    public bool isPlaying => source && source.isPlaying;

    public void Play(AudioSource audioSource, AudioClip clip, TextAsset anno)
    {
        Stop();
        source = audioSource;
        if (source) { source.clip = clip; source.Play(); }
    }

    public void PlayExternal(string file, string anno) { Stop(); }

    public void Stop()
    {
        if (source) source.Stop();
        source = null;
    }
}

/// <summary>Plays audio with an annotation, or records the (absent) microphone and lipsyncs the recording.</summary>
public class FaceDriverFromMic : MonoBehaviour
{
    public LipsyncMicRecorder recorder = new LipsyncMicRecorder();
    public bool LipsyncAudioAfterRecording = true;
    AudioSource source;

    public LipsyncMicRecorder.State State => recorder.CurrentState;
    public bool isPlaying => source && source.isPlaying;
    public bool isRecording => recorder.CurrentState == LipsyncMicRecorder.State.Recording;
    public string Anno => recorder.Anno;
    public bool hasAnno => !string.IsNullOrEmpty(recorder.Anno);

    public void Play(AudioSource audioSource, AudioClip clip, TextAsset anno) => Play(audioSource, clip, anno ? anno.text : null);

    public void Play(AudioSource audioSource, AudioClip clip, string anno)
    {
        Stop();
        source = audioSource;
        if (source) { source.clip = clip; source.Play(); }
    }

    public void StartMicrophone() { Stop(); recorder.StartRecording(); }

    /// <summary>Replays the last recording's annotation; the recording holds no audio, so nothing sounds.</summary>
    public void playAnno() { }

    /// <summary>Stops playback, or ends a recording.</summary>
    public void Stop()
    {
        recorder.StopRecording();
        if (source) source.Stop();
        source = null;
    }
}
