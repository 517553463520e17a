// Stand-in for the Wwise sound engine's C# API (AkSoundEngine and its callback types): no audio; events,
// RTPCs, states and switches are recorded, and sounds have no length, so requested end/duration callbacks
// arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT { AK_NotImplemented = 0, AK_Success = 1, AK_Fail = 2 }

[Flags]
public enum AkCallbackType : uint
{
    AK_EndOfEvent = 0x1,
    AK_Duration = 0x8,
    AK_EnableGetSourcePlayPosition = 0x100000,
}

public enum AkActionOnEventType { AkActionOnEventType_Stop = 0, AkActionOnEventType_Pause = 1, AkActionOnEventType_Resume = 2 }

public enum AkCurveInterpolation { AkCurveInterpolation_Sine = 1 }

/// <summary>Base of the information passed to an event callback.</summary>
public class AkCallbackInfo { }

/// <summary>Information of an event callback (end of event).</summary>
public class AkEventCallbackInfo : AkCallbackInfo
{
    public uint playingID;
    public GameObject gameObject;
}

/// <summary>Information of an AK_Duration callback; the stand-in's sounds last 0 seconds.</summary>
public class AkDurationCallbackInfo : AkEventCallbackInfo
{
    public float fDuration;
}

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info);
}

public static class AkSoundEngine
{
    sealed class Playing
    {
        public uint id; public GameObject go; public uint flags; public AkCallbackManager.EventCallback callback;
        public object cookie; public int frame; public bool paused, stopped;
    }

    static uint s_NextId = 1;
    static readonly List<Playing> s_Playing = new List<Playing>();
    static readonly List<string> s_Posted = new List<string>();
    static readonly List<GameObject> s_PostedTargets = new List<GameObject>();
    static readonly Dictionary<string, float> s_Rtpcs = new Dictionary<string, float>();
    static readonly Dictionary<string, string> s_States = new Dictionary<string, string>();
    static readonly Dictionary<string, string> s_Switches = new Dictionary<string, string>();

    /// <summary>Names of the events posted since the last EngineLoop.Reset, in order.</summary>
    public static IReadOnlyList<string> PostedEvents => s_Posted;
    /// <summary>The game object each entry of <see cref="PostedEvents"/> was posted on (may be null).</summary>
    public static IReadOnlyList<GameObject> PostedEventTargets => s_PostedTargets;
    /// <summary>Last value set per RTPC name (global or on any game object).</summary>
    public static IReadOnlyDictionary<string, float> RTPCValues => s_Rtpcs;
    /// <summary>Current state per state group.</summary>
    public static IReadOnlyDictionary<string, string> States => s_States;
    /// <summary>Last value set per switch group (on any game object).</summary>
    public static IReadOnlyDictionary<string, string> Switches => s_Switches;

    static AkSoundEngine()
    {
        EngineLoop.FrameUpdate += Tick;
        EngineLoop.Resetting += () =>
        {
            s_Playing.Clear(); s_Posted.Clear(); s_PostedTargets.Clear();
            s_Rtpcs.Clear(); s_States.Clear(); s_Switches.Clear();
        };
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
        => PostEvent(in_pszEventName, in_gameObjectID, 0u, null, null);

    /// <summary>Records the event and returns a new playing id; requested callbacks come next frame.</summary>
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags,
        AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
    {
        uint id = s_NextId++;
        s_Posted.Add(in_pszEventName);
        s_PostedTargets.Add(in_gameObjectID);
        s_Playing.Add(new Playing { id = id, go = in_gameObjectID, flags = in_uFlags, callback = in_pfnCallback, cookie = in_pCookie, frame = Time.frameCount });
        return id;
    }

    /// <summary>Stops a playing event; like Wwise, a requested end-of-event callback still arrives.</summary>
    public static void StopPlayingID(uint in_playingID)
    {
        Playing p = Find(in_playingID);
        if (p != null) { p.stopped = true; p.paused = false; }
    }

    /// <summary>Stop, pause or resume the playing event with this id (a paused event does not end).</summary>
    public static AKRESULT ExecuteActionOnEvent(uint in_eventID, AkActionOnEventType in_ActionType, GameObject in_gameObjectID,
        int in_uTransitionDuration, AkCurveInterpolation in_eFadeCurve)
    {
        Playing p = Find(in_eventID);
        if (p != null)
        {
            if (in_ActionType == AkActionOnEventType.AkActionOnEventType_Stop) StopPlayingID(in_eventID);
            else p.paused = in_ActionType == AkActionOnEventType.AkActionOnEventType_Pause;
        }
        return AKRESULT.AK_Success;
    }

    /// <summary>Position 0; AK_Success while the event is still playing (posted and not yet ended or stopped), else AK_Fail.</summary>
    public static AKRESULT GetSourcePlayPosition(uint in_PlayingID, out int out_puPosition, bool in_bExtrapolate = true)
    {
        out_puPosition = 0;
        Playing p = Find(in_PlayingID);
        return p != null && !p.stopped ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID = null)
    {
        s_Rtpcs[in_pszRtpcName] = in_value;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(string in_pszStateGroup, string in_pszState)
    {
        s_States[in_pszStateGroup] = in_pszState;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID)
    {
        s_Switches[in_pszSwitchGroup] = in_pszSwitchState;
        return AKRESULT.AK_Success;
    }

    static Playing Find(uint id) => s_Playing.Find(p => p.id == id);

    /// <summary>Ends the events posted before this frame: AK_Duration (0 s) first, then AK_EndOfEvent.</summary>
    static void Tick()
    {
        List<Playing> ending = s_Playing.FindAll(p => p.frame < Time.frameCount && !p.paused);
        foreach (Playing p in ending)
        {
            s_Playing.Remove(p);
            if (p.callback == null) continue;
            if ((p.flags & (uint)AkCallbackType.AK_Duration) != 0)
                Call(p, AkCallbackType.AK_Duration, new AkDurationCallbackInfo { playingID = p.id, gameObject = p.go, fDuration = 0f });
            if ((p.flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
                Call(p, AkCallbackType.AK_EndOfEvent, new AkEventCallbackInfo { playingID = p.id, gameObject = p.go });
        }
    }

    static void Call(Playing p, AkCallbackType type, AkCallbackInfo info)
    {
        try { p.callback(p.cookie, type, info); }
        catch (Exception e) { Debug.LogException(e); }
    }
}
