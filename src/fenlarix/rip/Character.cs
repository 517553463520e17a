/*
 * Defines a character component that finds the components around it and caches them on first
 * access, plus a small init record. Each cached lookup runs again whenever its stored reference is
 * null or destroyed, so parts added later are still found. Init copies the init record onto the
 * component, and EnableAgent switches the navigation agent on only when no active obstacle is
 * present.
 */
using UnityEngine;
using UnityEngine.AI;

namespace fenlarix.rip
{
    [System.Serializable]
    public sealed class CharacterInitData : IData<CharacterInitData>
    {
        public Sprite CharacterImageForUI;
        public bool   controllable;

        /// <summary>
        /// Copies both fields, including a null sprite, unlike Character.Init, which keeps its
        /// existing image when given none.
        /// </summary>
        public void Copy(CharacterInitData toCopy)
        {
            this.CharacterImageForUI = toCopy.CharacterImageForUI;
            this.controllable        = toCopy.controllable;
        }
    }

    public sealed class Character : MonoBehaviour, IInitialisable<Character, CharacterInitData>
    {
        /// <summary>
        /// One slot per lookup. Unity's bool check treats a destroyed component as missing and
        /// triggers a new search.
        /// </summary>
        private struct Cache
        {
            public Entity               entity;
            public Animator             animator;
            public Collider             collider;
            public CharacterConfig      config;
            public CharacterMovement    characterMovement;
            public ConversationFace     conversationFace;
            public LocomotionSimpleAgent locomotion;
            public NavMeshAgent         agent;
            public NavMeshObstacle      obstacle;
        }

        private Cache cached;

        // Should be private set, but kept public for now to avoid changing custom editor.
        public Sprite CharacterImageForUI;

        public bool controllable;

        /// <summary>
        /// Looks for Entity on this GameObject only; returns null when that component or its so is
        /// absent.
        /// </summary>
        public EntitySO Entity
        {
            get
            {
                if (!cached.entity)
                {
                    cached.entity = GetComponent<Entity>();
                }

                return cached.entity && cached.entity.so ? cached.entity.so : null;
            }
        }

        public GameObject Root
        {
            get => Entity ? Entity.Root : null;
        }

        public Animator Animator
        {
            get
            {
                if (!cached.animator)
                {
                    // The true argument includes inactive children, so disabled parts of the
                    // hierarchy are still found.
                    cached.animator = GetComponentInChildren<Animator>(true);
                }
                return cached.animator;
            }
        }

        public Collider Collider
        {
            get
            {
                if (!cached.collider)
                {
                    cached.collider = GetComponentInChildren<Collider>(true);
                }
                return cached.collider;
            }
        }

        public CharacterConfig CharacterConfig
        {
            get
            {
                if (!cached.config)
                {
                    // Searches this object and then its ancestors, taking the first match, which
                    // is the nearest one.
                    cached.config = GetComponentsInParent<CharacterConfig>(true)?.Length > 0 ? GetComponentsInParent<CharacterConfig>(true)[0] : null;
                }
                return cached.config;
            }
        }

        public CharacterMovement CharacterMovement
        {
            get
            {
                if (!cached.characterMovement)
                {
                    cached.characterMovement = GetComponentInChildren<CharacterMovement>(true);
                }
                return cached.characterMovement;
            }
        }

        public ConversationFace Face
        {
            get
            {
                if (!cached.conversationFace)
                {
                    cached.conversationFace = GetComponentInChildren<ConversationFace>(true);
                }
                return cached.conversationFace;
            }
        }

        public LocomotionSimpleAgent Locomotion
        {
            get
            {
                if (!cached.locomotion)
                {
                    cached.locomotion = GetComponentInChildren<LocomotionSimpleAgent>(true);
                }
                return cached.locomotion;
            }
        }

        public NavMeshAgent Agent
        {
            get
            {
                if (!cached.agent)
                {
                    cached.agent = GetComponentInChildren<NavMeshAgent>(true);
                }
                return cached.agent;
            }
        }

        public NavMeshObstacle Obstacle
        {
            get
            {
                if (!cached.obstacle)
                {
                    cached.obstacle = GetComponentInChildren<NavMeshObstacle>(true);
                }
                return cached.obstacle;
            }
        }

        /// <summary>
        /// A null sprite leaves the current image in place, while controllable is always
        /// overwritten. Returns itself so calls can be chained.
        /// </summary>
        public Character Init(CharacterInitData data)
        {
            if (null != data.CharacterImageForUI)
            {
                CharacterImageForUI = data.CharacterImageForUI;
            }

            controllable = data.controllable;
            return this;
        }

        public void EnableAgent(bool enable)
        {
            NavMeshAgent    agent = Agent;
            NavMeshObstacle obstacle = Obstacle;

            if (agent)
            {
                // An active obstacle forces the agent off; for example, enable true with an
                // enabled obstacle gives false. Without an agent nothing changes.
                enable &= !(obstacle && obstacle.isActiveAndEnabled);
                agent.enabled = enable;
            }
        }
    }
}
