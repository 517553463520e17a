// Stand-in for UnityEngine's animation assets (Unity engine): clips, events, controllers, state machine behaviours.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip's data only (nothing is sampled). Serialized fields: m_Length, m_AverageSpeed, m_Events.</summary>
    public class AnimationClip : Object
    {
        [SerializeField] float m_Length = 1f;
        [SerializeField] Vector3 m_AverageSpeed;
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length => m_Length;
        public Vector3 averageSpeed => m_AverageSpeed;
        public AnimationEvent[] events { get => m_Events.ToArray(); set => m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
    }

    [System.Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    /// <summary>A controller asset: only its clips (serialized field m_Clips); it runs nothing.</summary>
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];
        public AnimationClip[] animationClips => m_Clips;
    }

    /// <summary>Unity calls these on the states of a running controller; here whoever plays Unity's part calls them.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }
}
