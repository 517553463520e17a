// Stand-in for UnityEngine's Animator (Unity engine): parameters and the played state are kept; no controller runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones { Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand, LeftToes, RightToes,
        LeftEye, RightEye, Jaw, UpperChest = 54, LastBone = 55 }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    /// <summary>The state an Animator reports; set by Play/CrossFade.</summary>
    public struct AnimatorStateInfo
    {
        internal int shortHash, fullHash;
        internal float time;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullHash || h == shortHash; }
        public int fullPathHash => fullHash;
        public int shortNameHash => shortHash;
        /// <summary>Played time / clip length (a state without a clip lasts 1 s).</summary>
        public float normalizedTime => time;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip c;
        public AnimationClip clip => c;
    }

    /// <summary>
    /// Plain animator: parameters by name or hash, the state last played per layer (its normalized time
    /// advances with game time x speed), root = the transform. A humanoid rig is one with a descendant named "Hips";
    /// bones are descendants named after the HumanBodyBones value.
    /// </summary>
    public class Animator : Behaviour
    {
        sealed class State { public int shortHash, fullHash; public float start, offset; public AnimationClip clip; }

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        Dictionary<int, object> parms;
        Dictionary<int, State> states;

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        /// <summary>A deterministic 32-bit hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint h = 2166136261;
            foreach (char ch in name) { h ^= ch; h *= 16777619; }
            names[(int)h] = name;
            return (int)h;
        }

        Dictionary<int, object> P => parms ?? (parms = new Dictionary<int, object>());
        T Get<T>(int id) => P.TryGetValue(id, out var v) && v is T t ? t : default(T);

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => P[id] = value;
        /// <summary>Damped: moves deltaTime/dampTime of the way toward value.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id);
            P[id] = dampTime <= 0f ? value : cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime);
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => P[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => P[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        /// <summary>A trigger is a bool that stays set (nothing consumes it).</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => P[id] = true;

        /// <summary>Makes the named state (a short name, or a path "Layer.State") the current one of the layer.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Enter(stateName, 0, layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Enter(null, stateNameHash, layer, normalizedTime);
        /// <summary>
        /// CrossFade ignores transitionDuration and switches to the state at once, so nothing
        /// blends. Unity instead fades over that duration and reports a transition while it runs.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0f) => Enter(stateName, 0, layer, normalizedTime);
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = 0f) => Enter(null, stateNameHash, layer, normalizedTime);

        void Enter(string name, int hash, int layer, float normalizedTime)
        {
            // Layer -1 always means layer 0 here. Unity instead plays the first state with that
            // name or hash that it finds in any layer.
            if (layer < 0) layer = 0;
            var s = new State();
            if (name == null) names.TryGetValue(hash, out name);
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                string shortName = dot < 0 ? name : name.Substring(dot + 1);
                s.shortHash = StringToHash(shortName);
                // A short name gets a layer name made up here as "Base Layer" or "Layer n". Unity
                // takes the layer names from the controller.
                s.fullHash = StringToHash(dot < 0 ? (layer == 0 ? "Base Layer" : "Layer " + layer) + "." + name : name);
                s.clip = FindClip(shortName);
            }
            else s.shortHash = s.fullHash = hash;
            s.start = Now;
            s.offset = float.IsInfinity(normalizedTime) ? 0f : normalizedTime * Length(s.clip);
            (states ?? (states = new Dictionary<int, State>()))[layer] = s;
        }

        AnimationClip FindClip(string shortName)
        {
            var clips = runtimeAnimatorController ? runtimeAnimatorController.animationClips : null;
            if (clips == null || clips.Length == 0) return null;
            foreach (var c in clips) if (c && c.name == shortName) return c;
            // A state's clip is the controller clip with the same name, or else the first clip.
            // Unity uses the motion assigned to the state.
            return clips[0];
        }

        static float Length(AnimationClip c) => c && c.length > 0f ? c.length : 1f;
        static float Now => Time.time;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (states == null || !states.TryGetValue(layerIndex, out var s)) return default(AnimatorStateInfo);
            return new AnimatorStateInfo { shortHash = s.shortHash, fullHash = s.fullHash, time = (s.offset + (Now - s.start) * speed) / Length(s.clip) };
        }

        /// <summary>No transitions run, so there is no next state.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);
        /// <summary>
        /// This is always false, since CrossFade switches at once.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip c = null;
            if (states != null && states.TryGetValue(layerIndex, out var s)) c = s.clip;
            if (!c) c = FindClip(null);
            return c ? new[] { new AnimatorClipInfo { c = c } } : new AnimatorClipInfo[0];
        }

        public void Rebind() { states = null; parms = null; }

        public Vector3 rootPosition { get => transform.position; set => transform.position = value; }
        public Quaternion rootRotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Root motion is always zero here, while Unity fills these values from the animation each
        /// frame.
        /// </summary>
        public Vector3 deltaPosition => Vector3.zero;
        public Vector3 velocity => Vector3.zero;
        public Vector3 angularVelocity => Vector3.zero;

        public bool isHuman => FindDeep(transform, "Hips");
        public Transform GetBoneTransform(HumanBodyBones bone) => FindDeep(transform, bone.ToString());

        static Transform FindDeep(Transform t, string n)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                if (c.name == n) return c;
                var r = FindDeep(c, n);
                if (r) return r;
            }
            return null;
        }

        // IK and look-at only matter to a solver; the values are accepted and dropped.
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
    }
}
