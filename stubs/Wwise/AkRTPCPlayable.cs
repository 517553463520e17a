// Stand-in for the Wwise Timeline RTPC clip (AkRTPCPlayable and its behaviour): sets an RTPC while the clip plays.
using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class AkRTPCPlayableBehaviour : PlayableBehaviour
{
    public string rtpcName;
    public float RTPCValue;
    public GameObject rtpcObject;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (!string.IsNullOrEmpty(rtpcName)) AkSoundEngine.SetRTPCValue(rtpcName, RTPCValue, rtpcObject);
    }
}

public class AkRTPCPlayable : PlayableAsset
{
    public AkRTPCPlayableBehaviour template = new AkRTPCPlayableBehaviour();

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        => ScriptPlayable<AkRTPCPlayableBehaviour>.Create(graph, template);
}
