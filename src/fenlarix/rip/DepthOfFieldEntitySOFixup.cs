using UnityEngine;

#if Use_UnityStandardAssets
using UnityStandardAssets.ImageEffects;
#endif

namespace fenlarix.rip
{
    [ExecuteInEditMode]
    public sealed class DepthOfFieldEntitySOFixup : MonoBehaviour, ISceneSetup
    {
        SceneSetupPriority ISceneSetup.Priority
        {
            get { return SceneSetupPriority.Default; }
        }
        void ISceneSetup.Register()
        {
            Singleton<StageCoordinator>.Instance.RegisterSceneSetupInterface( this );
        }
        void ISceneSetup.Unregister()
        {
            if ( Singleton<StageCoordinator>.Instance ) {
                Singleton<StageCoordinator>.Instance.UnregisterSceneSetupInterface( this );
            }
        }
        void ISceneSetup.OnSceneBeacon()
        {
        }
        void ISceneSetup.OnAwake()
        {

        }
        void ISceneSetup.OnInitialise()
        {

        }
        void ISceneSetup.OnStart()
        {
            ApplyFixUp();
        }
        void ISceneSetup.OnSceneSetupComplete()
        {
            ( this as ISceneSetup ).Unregister();
        }

        private void Awake()
        {
            if ( Application.isPlaying ) {
                ( this as ISceneSetup ).Register();
            }
        }
        void OnDestroy()
        {
            if ( !applicationQuitting && Application.isPlaying ) {
                ( this as ISceneSetup ).Unregister();
            }
        }
        void OnApplicationQuit()
        {
            applicationQuitting = true;
        }

        [SerializeField]
        private EntitySO characterFocusTarget;
        [SerializeField]
        private UnityEngine.HumanBodyBones humanSkeletonBoneToFocusOn = HumanBodyBones.RightEye;
        [SerializeField]
        private string nameOfchildObjectToFocusOn;

        private Camera Camera
        {
            get
            {
                if ( !cache.camera ) {
                    cache.camera = GetComponent<Camera>();
                }
                return cache.camera;
            }
        }
        private UnityStandardAssets.ImageEffects.DepthOfField DepthOfField
        {
            get
            {
                if ( !cache.dof ) {
                    cache.dof = GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
                }
                return cache.dof;
            }
        }
        private UnityEngine.PostProcessing.Utilities.FocusPuller FocusPuller
        {
            get
            {
                if ( !cache.fp ) {
                    cache.fp = GetComponent<UnityEngine.PostProcessing.Utilities.FocusPuller>();
                }
                return cache.fp;
            }
        }

        void OnValidate()
        {
            if ( !Application.isPlaying ) {
                ApplyFixUp();
            }
        }

        private struct Cache
        {
            public Camera camera;
            public UnityStandardAssets.ImageEffects.DepthOfField dof;
            public UnityEngine.PostProcessing.Utilities.FocusPuller fp;
        }
        private Cache cache;

        private bool applicationQuitting;

        public void ApplyFixUp()
        {
            ApplyFixUpPPS();
            ApplyFixUpDoF();
        }


        public void ApplyFixUpPPS()
        {
            if ( !characterFocusTarget ) {
                return;
            }

            var fp = FocusPuller;
            if ( !fp ) {
                return;
            }

            var focus = GetFocus();
            fp.target = focus;
        }
        public void ApplyFixUpDoF()
        {
            if ( !characterFocusTarget ) {
                return;
            }

            var dof = DepthOfField;
            if ( !dof ) {
                return;
            }

            var focus = GetFocus();
            dof.focalTransform = focus;
        }

        private Transform GetFocus()
        {
            Transform focus = null;
            Character character = null;

            var actorList = Singleton<ActorList>.Instance;
            if ( actorList ) {
                character = actorList.GetCharacterOfType( characterFocusTarget );
            }

            var targetEntity = characterFocusTarget.Instance;
            if ( !character && targetEntity ) {
                character = targetEntity.GetComponentInChildren<Character>();
            }

            if ( !character ) {
                if ( targetEntity ) {
                    return targetEntity.transform;
                } else {
                    return null;
                }
            }

            if ( humanSkeletonBoneToFocusOn != HumanBodyBones.Hips ) {
                Animator animator = character.Animator;
                if ( animator && animator.isHuman ) {
                    focus = animator.GetBoneTransform( humanSkeletonBoneToFocusOn );
                }
            }

            if ( focus == null && !string.IsNullOrEmpty( nameOfchildObjectToFocusOn ) ) {
                focus = MathsExtensionMethods.FindRecursive( character.transform, nameOfchildObjectToFocusOn );
            }

            if ( !focus ) {
                focus = character.transform;
            }

            return focus;
        }
    }
}
