// Stand-in for the Wwise Unity integration's components (AkGameObj, AkUnityEventHandler, AkState): plain
// components; a handler's trigger goes to the recording AkSoundEngine stand-in.
using UnityEngine;

/// <summary>Offset of the sound position from the game object's pivot.</summary>
[System.Serializable]
public class AkGameObjPositionOffsetData
{
    public Vector3 positionOffset;
    public AkGameObjPositionOffsetData(bool IgnoreOtherComponents = false) { }
}

/// <summary>Marks a game object as a Wwise game object (emitter/listener position).</summary>
public class AkGameObj : MonoBehaviour
{
    public AkGameObjPositionOffsetData m_positionOffsetData;
    public bool isEnvironmentAware = true;
}

/// <summary>Base of the components that act on Wwise when triggered.</summary>
public abstract class AkUnityEventHandler : MonoBehaviour
{
    public abstract void HandleEvent(GameObject in_gameObject);

    /// <summary>The game's addition: trigger the handler from code (on no particular game object).</summary>
    public void CustomTrigger() => HandleEvent(null);
}

/// <summary>Sets a Wwise state (group and state names) when triggered.</summary>
public class AkState : AkUnityEventHandler
{
    public string stateGroup;
    public string state;

    public override void HandleEvent(GameObject in_gameObject) => AkSoundEngine.SetState(stateGroup, state);
}
