// Stand-in for the Annosoft lipsync SDK's microphone recorder (global namespace): records nothing, lipsyncs clips at once.
using System;
using UnityEngine;

[Serializable]
public class LipsyncMicRecorder
{
    public enum State { Idle, Recording, Processing }

    [NonSerialized] State state;

    public State CurrentState => state;

    /// <summary>Annotation of the last clip or recording; null until one is made.</summary>
    public string Anno { get; private set; }

    /// <summary>Lipsyncs the clip; the annotation is ready at once.</summary>
    public void LipsyncAudioClip(AudioClip clip)
    {
        Anno = LipsyncPlugin.MakeAnno(clip ? clip.name : "");
        state = State.Idle;
    }

    internal void StartRecording() { state = State.Recording; }

    /// <summary>Ends a recording: there is no microphone, so it holds silence, lipsynced at once.</summary>
    internal void StopRecording()
    {
        if (state != State.Recording) return;
        Anno = LipsyncPlugin.MakeAnno("microphone");
        state = State.Idle;
    }
}
