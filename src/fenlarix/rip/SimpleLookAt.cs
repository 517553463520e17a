using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Use this class to put a Transform on a game object that will always point at a target object
    /// </summary> 
    [ExecuteInEditMode]
    public sealed class SimpleLookAt : MonoBehaviour
    {
        /// <summary>
        /// Only affects edit mode; in play mode the object always turns to face the target.
        /// </summary>
        [SerializeField]
        private bool _executeInEditMode;
        [SerializeField]
        private Transform _lookAtTarget;

        private Transform _cachedTransform;

        void Awake()
        {
            // Cached in Awake, but with ExecuteInEditMode Update can also run in the editor.
            _cachedTransform = transform;
        }

        void Update()
        {
            if(Application.isPlaying || _executeInEditMode)
            {
                // Up is kept as world up, so the object does not roll as it turns.
                _cachedTransform.LookAt(_lookAtTarget, Vector3.up);
            }
        }
    }
}
