/*
 * Coordinates all Interaction wrappers on one GameObject and passes them the events that can start
 * them. OnAwake, OnInitialise and OnStart are called in that order from outside: they collect
 * wrappers and actors, hook up the proximity trigger and interaction point, and fire start-only
 * interactions. After that, auto-start interactions are polled in OnSceneSetupComplete and in
 * every Update. Touch starts come from the proximity callbacks, and UI starts come from
 * OnUISelect. Every successful start goes through InteractionStarted, which subscribes to the end
 * and exit events and can block actor movement until the interaction exits or the player leaves
 * the radius. InteractionHelpers holds the shared start checks, and InteractionData is a
 * serialisable record describing one interaction.
 */
using UnityEngine;
using System.Collections.Generic;
using fenlarix.rip.ui;
using UnityEngine.Assertions;

namespace fenlarix.rip
{
    /// <summary>
    /// DisallowMultipleComponent keeps one coordinator per GameObject, since OnAwake gathers every
    /// Interaction on the object into this single list.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class InteractableObject : MonoBehaviour
    {
        public InteractionPoint InteractionPoint
        {
            get
            {
                return _interactionPoint;
            }
        }

        /// <summary>
        /// True as soon as one enabled wrapper reports Active. An empty list gives false.
        /// </summary>
        public bool Active
        {
            get
            {
                foreach(Interaction interaction in interactions)
                {
                    if (interaction.isActiveAndEnabled)
                    {
                        if (interaction.Active)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Filled in OnAwake from the Interaction components on this GameObject only; children are
        /// not included.
        /// </summary>
        [SerializeField][HideInInspector] List<Interaction>     interactions    = new List<Interaction>();
        /// <summary>
        /// These actors are blocked whenever a blocking interaction starts, and released on exit.
        /// </summary>
        [SerializeField][HideInInspector] List<Actor>           actors          = new List<Actor>();
        /// <summary>
        /// Outside actors that entered the radius and started a blocking interaction. They are
        /// added in InteractionStarted and dropped in OnPlayerExitsRadius.
        /// </summary>
        [SerializeField][HideInInspector] List<Actor>           interactors     = new List<Actor>();
        [SerializeField][HideInInspector] InteractionPoint      _interactionPoint;
        [SerializeField][HideInInspector] InteractionProximityTrigger _interactionProximityTrigger;
        /// <summary>
        /// Set while OnPlayerEntersRadius runs. An entry that arrives during that run, for example
        /// one caused by a started interaction, is ignored.
        /// </summary>
        bool inCheck;
        /// <summary>
        /// Update does nothing until OnAwake has run, because the lists are empty or stale before
        /// then.
        /// </summary>
        bool awoken;

        /// <summary>
        /// The lists are rebuilt from scratch on each call, so calling this again picks up
        /// components added or removed since the last call.
        /// </summary>
        public void OnAwake()
        {
            interactions.Clear();
            interactions.AddRange(gameObject.GetComponents<Interaction>());
            
            actors.Clear();
            // Passing true includes inactive children, so actors that are currently disabled are
            // still blocked and released.
            actors.AddRange(gameObject.GetComponentsInChildren<Actor>(true));

            _interactionProximityTrigger = GetComponent<InteractionProximityTrigger>();
            if (_interactionProximityTrigger)
            {
                // Removing each callback before adding it keeps a single subscription when OnAwake
                // runs more than once.
                _interactionProximityTrigger.OnInteractionTriggerEnterCallback -= OnPlayerEntersRadius;
                _interactionProximityTrigger.OnInteractionTriggerEnterCallback += OnPlayerEntersRadius;
                _interactionProximityTrigger.OnInteractionTriggerExitCallback -= OnPlayerExitsRadius;
                _interactionProximityTrigger.OnInteractionTriggerExitCallback += OnPlayerExitsRadius;
            }

            _interactionPoint = GetComponent<InteractionPoint>();
            if (_interactionPoint)
            {
                // The interaction point receives the proximity trigger, which may be null when
                // none exists.
                _interactionPoint.OnAwake(this, _interactionProximityTrigger);
            }

            foreach(Interaction interaction in interactions)
            {
                IInteraction ii = interaction.Get();
                // The back-link from the InteractionSO is set before the null check, so
                // TryCustomStart can find even a wrapper that has no interface.
                interaction.InteractionSo.Interaction = interaction;
                if(ii == null)
                {
                    string debugMsg = string.Format("Hmmm - interaction {0} doesn't seem to have an IInteraction interface)", interaction.name);
                    Debug.Log(debugMsg);
                    continue;
                }
                // A null interface is only logged and skipped, so the remaining wrappers still wake.
                ii.OnAwake();
            }
            
            awoken = true;
        }

        /// <summary>
        /// Each wrapper's component is initialised and subscribed so that it can re-enable this
        /// coordinator when it becomes active.
        /// </summary>
        public void OnInitialise()
        {
            foreach (Interaction interaction in interactions)
            {
                interaction.Get().OnInitialise();
                interaction.OnInteractionBecameActive -= OnInteractionBecameActive;
                interaction.OnInteractionBecameActive += OnInteractionBecameActive;
            }
            if (InteractionPoint == null)
            {
                return;
            }
            InteractionPoint.OnInitialise();
        }

        public void OnStart()
        {
            foreach (Interaction interaction in interactions)
            {
                interaction.Get().OnStart();
            }

            if (_interactionPoint)
            {
                // With a proximity trigger, the interaction GUI stays hidden until the player
                // enters the radius. Without one, it is shown from the start.
                if (_interactionProximityTrigger)
                {
                    _interactionPoint.DisableAllInteractionGui();
                }
                else
                {
                    _interactionPoint.EnableAllInteractionGui();
                }
            }

            foreach (Interaction interaction in interactions)
            {
                if (interaction == null)
                {
                    continue;
                }
                bool isActive = interaction.Active;
                if (isActive)
                {
                    // This is the only place where StartOnStartOnly interactions are started.
                    // CheckStart inside OnStartOnly also refuses one that has already completed
                    // during this load.
                    if(interaction.Get().TriggerType == InteractionTrigger.StartOnStartOnly)
                    {
                        if(!interaction.Running)
                        {
                            if(interaction.Get().OnStartOnly())
                            {
                                Debug.Log("Auto Starting: " + gameObject.name);
                                InteractionStarted(interaction, null);
                            }
                        }
                    }
                }
                // Without an interaction point, only the start-only pass applies. With one, the
                // point is told each wrapper's current active state.
                if (InteractionPoint == null)
                {
                    continue;
                }
                IInteraction i = interaction.Get();
                if (isActive)
                {
                    if (InteractionPoint)
                    {
                        InteractionPoint.OnInteractionBecameActive(i);
                    }
                }
                else
                {
                    if (InteractionPoint)
                    {
                        InteractionPoint.OnInteractionBecameInactive(i);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until the stage coordinator reports that the scene has launched. Update
        /// makes the same check, so auto-starts begin only after launch.
        /// </summary>
        public void OnSceneSetupComplete()
        {
            if (!Singleton<StageCoordinator>.Instance.SceneLaunched) { return; }

            foreach (Interaction interaction in interactions)
            {
                if (interaction == null)
                {
                    continue;
                }
                bool isActive = interaction.Active;
                if (isActive)
                {
                    if(interaction.Get().TriggerType == InteractionTrigger.AutoStart)
                    {
                        if(!interaction.Running)
                        {
                            if(interaction.Get().OnAutoStart())
                            {
                                Debug.Log("Auto Starting: " + gameObject.name);
                                InteractionStarted(interaction, null);
                            }
                        }
                    }
                }
                // This is called for every non-null wrapper, active or not, with no aggregate
                // argument.
                interaction.CheckAggregatesEnded(null);
            }
        }

        /// <summary>
        /// Polled every frame: each enabled, active, non-running AutoStart wrapper is offered
        /// OnAutoStart. The component implementation decides, through CheckStart, whether that
        /// start succeeds.
        /// </summary>
        private void Update()
        {
            if (!Singleton<StageCoordinator>.Instance.SceneLaunched) { return; }
            if (!awoken) { return; }
            foreach (Interaction thisInteraction in interactions)
            {                
                // catch if the interaction we're looking at is null otherwise we'll get an error thrown.
                if(null == thisInteraction)
                {
                    Debug.LogErrorFormat("{0} missing interaction!", name);
                    continue;
                }

                if (!thisInteraction.isActiveAndEnabled)
                {
                    continue;
                }

                if(!thisInteraction.Active)
                {
                    continue;
                }

                if(thisInteraction.Get().TriggerType != InteractionTrigger.AutoStart)
                {
                    continue;
                }

                if(thisInteraction.Get().Running)
                {
                    continue;
                }

                // Active is read a second time here, after the running check, so a wrapper that
                // stopped being active during those checks is not started.
                if(thisInteraction.Active)
                {
                    if(thisInteraction.Get().OnAutoStart())
                    {
                        Debug.Log("Auto Starting: " + gameObject.name);
                        InteractionStarted(thisInteraction, null);
                    }
                }
            }
        }

        /// <summary>
        /// Null entries are refused. AddUnique is used so the same wrapper is not added twice.
        /// </summary>
        public void Add(Interaction interaction)
        {
            // don't allow empty interactions in the list
            if(null == interaction)
            {
                return;
            }
            interactions.AddUnique(interaction);
        }

        public void Remove(Interaction interaction)
        {
            // don't allow empty interactions in the list
            if (null == interaction)
            {
                return;
            }
            interactions.Remove(interaction);
        }

        /// <summary>
        /// An end is handled like an exit, to release blocked movement, and then the subscription
        /// made in InteractionStarted is removed.
        /// </summary>
        void InteractionEnded(IInteraction interaction)
        {
            InteractionExited(interaction);
            interaction.OnInteractionEnded -= InteractionEnded;
        }

        /// <summary>
        /// Unsubscribes itself first, so each subscription made at start is handled once.
        /// </summary>
        void InteractionExited(IInteraction interaction)
        {
            interaction.OnInteractionExited -= InteractionExited;
            // Actors recorded as interactors and child actors blocked at start are released here.
            if (interaction.BlockingMovement)
            {
                foreach (Actor actor in actors)
                {
                    IActor a = actor.Get();
                    if (a != null)
                    {
                        a.MovementBlocked = false;
                    }
                }
                foreach (Actor actor in interactors)
                {
                    IActor a = actor.Get();
                    if (a != null)
                    {
                        a.MovementBlocked = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Offers a touch start to every enabled, active StartOnTouch wrapper. If the entering
        /// collider belongs to a CharacterMovement that is moving towards this object, it also
        /// offers OnTargetReached.
        /// </summary>
        public void OnPlayerEntersRadius(Collider other)
        {
            if (inCheck)
            {
                return;
            }

            if (!isActiveAndEnabled)
            {
                return;
            }

            inCheck = true;

            bool is_movement_target = false;
            bool reached_target = false;
            Actor[] actorsThatEnteredRadiusForThisInteraction = null;

            if (other)
            {
                CharacterMovement character = other.gameObject.GetComponentInParent<CharacterMovement>();
                if (character)
                {
                    // TouchedInteractableObject reports whether this object was the character's
                    // movement target; that result gates the OnTargetReached call below.
                    is_movement_target = character.TouchedInteractableObject(gameObject);
                }
                // The actors above the collider are collected so that a blocking interaction can
                // block them and record them as interactors.
                actorsThatEnteredRadiusForThisInteraction = other.gameObject.GetComponentsInParent<Actor>();
            }

            foreach (Interaction interaction in interactions)
            {
                if (!interaction.isActiveAndEnabled)
                {
                    continue;
                }
                if (!interaction.Active)
                {
                    continue;
                }
                // Any enabled, active wrapper sets this, whatever its trigger type, so the point
                // is told about the entry even when nothing starts.
                reached_target = true;
                if (interaction.Get().TriggerType == InteractionTrigger.StartOnTouch)
                {
                    // Because of the short-circuit, OnTargetReached is asked only when
                    // OnTriggerEnter declined and the character was moving to this object.
                    if (interaction.Get().OnTriggerEnter(other.gameObject) || (is_movement_target && interaction.Get().OnTargetReached(other.gameObject)))
                    {
                        InteractionStarted(interaction, actorsThatEnteredRadiusForThisInteraction);
                    }
                }
            }

            if (reached_target && InteractionPoint)
            {
                InteractionPoint.OnPlayerEntersRadius();
            }

            inCheck = false;
        }

        /// <summary>
        /// Returns false when this coordinator is disabled or the given wrapper is disabled or
        /// inactive. Otherwise it returns the component's own OnUISelect result and registers the
        /// start when that result is true.
        /// </summary>
        public bool OnUISelect(Interaction interaction)
        {
            if(! isActiveAndEnabled)
            {
                return false;
            }
            bool started = false;
            if(interaction.isActiveAndEnabled)
            {
                if (interaction.Active)
                {
                    // The assignment both stores the result for the return value and gates the
                    // start bookkeeping.
                    if (started = interaction.Get().OnUISelect())
                    {
                        InteractionStarted(interaction, null);
                    }
                }
            }
            return started;
        }

        /// <summary>
        /// A wrapper becoming active re-enables this component, so Update resumes polling for
        /// auto-starts.
        /// </summary>
        void OnInteractionBecameActive(IInteraction interaction)
        {
            enabled = true;
        }

        /// <summary>
        /// Shared bookkeeping after every successful start. It adds end and exit handlers, which
        /// InteractionEnded and InteractionExited later remove, and notifies the point. For a
        /// blocking interaction it blocks the given actors and all child actors.
        /// </summary>
        void InteractionStarted(Interaction interaction, Actor[] others)
        {
            IInteraction i = interaction.Get();
            i.OnInteractionEnded += InteractionEnded;
            i.OnInteractionExited += InteractionExited;
            if (InteractionPoint)
            {
                InteractionPoint.OnInteractionStarted(interaction.Get());
            }
            if (interaction.Get().BlockingMovement)
            {
                if(others != null)
                {
                    // Entering actors are recorded so that InteractionExited can unblock them as
                    // well as the child actors.
                    interactors.AddUnique(others);
                    foreach (Actor actor in others)
                    {
                        IActor a = actor.Get();
                        if (a != null)
                        {
                            a.MovementBlocked = true;
                        }
                    }
                }
                foreach (Actor actor in actors)
                {
                    IActor a = actor.Get();
                    if (a != null)
                    {
                        a.MovementBlocked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Every wrapper receives the exit, whatever its state. For each blocking one, the child
        /// actors are unblocked.
        /// </summary>
        public void OnPlayerExitsRadius(Collider other)
        {
            foreach (Interaction interaction in interactions)
            {
                interaction.Get().OnTriggerExit(other.gameObject);
                
                if (interaction.Get().BlockingMovement)
                {
                    foreach(Actor actor in actors)
                    {
                        IActor a = actor.Get();
                        if(a != null)
                        {
                            a.MovementBlocked = false;
                        }
                    }
                }
            }
            // Actors above the leaving collider are dropped from interactors.
            foreach (Actor actor in other.gameObject.GetComponentsInParent<Actor>())
            {
                interactors.Remove(actor);
            }
            if (InteractionPoint)
            {
                InteractionPoint.OnPlayerExitsRadius();
            }
        }
    }
    
    /// <summary>
    /// Shared checks and set-up used by the interaction components and their ScriptableObject
    /// handles.
    /// </summary>
    public static class InteractionHelpers
    {
        /// <summary>
        /// Only acts when no wrapper is assigned. It first reuses an Interaction on the same
        /// GameObject whose interaction field already points at this component. Failing that, it
        /// adds a new wrapper, links it back and subscribes it to start and end events.
        /// </summary>
        public static void CreateInteractionWrapper(IInteraction interaction)
        {
            // see if a pointer to the wrapper is available
            if (interaction.Wrapper == null)
            {
                // not available so we'll search for the wrapper on this gameobject
                MonoBehaviour thisMonoBehaviour = interaction as MonoBehaviour;
                // Assumes the interface is implemented by a MonoBehaviour; the cast result is used
                // without a null check.
                Interaction[] allInteractions = thisMonoBehaviour.gameObject.GetComponents<Interaction>();
                foreach(Interaction pairCandidate in allInteractions)
                {
                    // If we can then we'll connect this component to it
                    if(pairCandidate.interaction == thisMonoBehaviour)
                    {
                        interaction.Wrapper = pairCandidate;
                        Debug.Log("Lost interface " + interaction.ToString() + " reunited with its Interaction " + pairCandidate);
                        return;
                    }
                }
                // If we can't find the wrapper then we need to create it.
                interaction.Wrapper = thisMonoBehaviour.gameObject.AddComponent<Interaction>();
                // despite opinions to the contrary we'll ensure the wrapper knows the source of the interface for safety
                interaction.Wrapper.interaction = thisMonoBehaviour;
                interaction.Wrapper.SubscribeToInteractionStartAndEnd();
            }
        }

        /// <summary>
        /// Only StartOnStartOnly interactions are limited. For example, after one completion
        /// TimeCompletedThisLoad is 1, so the check returns false and the interaction cannot start
        /// again this load. Every other trigger type returns true.
        /// </summary>
        public static bool RunAgainThisLoad(this IInteraction interaction)
        {
            // CHECK - SHOULD RUN ONLY ONCE PER RUN
            if (interaction.TriggerType == InteractionTrigger.StartOnStartOnly)
            {
                // IF IT HAS ALREADY RUN
                if (interaction.Wrapper.TimeCompletedThisLoad >= 1)
                {
                    // THEN ABORT
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A start is allowed only if the interaction is not running, its trigger matches the one
        /// being fired, and RunAgainThisLoad allows it. The checks run in that order, and the first
        /// failure returns false.
        /// </summary>
        public static bool CheckStart(this IInteraction interaction, InteractionTrigger triggerType)
        {
            // START CHECK - IF ALREADY RUNNING...
            if (interaction.Running)
            {
                // ABORT NOW
                return false;
            }

            // IF THIS IS NOT THE RIGHT KIND OF INTERACTION FOR THE SITUATION
            if (interaction.TriggerType != triggerType)
            {
                // THEN ABORT 
                return false;
            }

            if(!interaction.RunAgainThisLoad())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the handle has no linked Interaction. The link is set in
        /// InteractableObject.OnAwake, so calls made before then fail.
        /// </summary>
        public static bool TryCustomStart(this InteractionSO so)
        {
            Interaction subject = so.Interaction;
            if(!subject)
            {
                return false;
            }
            return subject.Get().OnCustomStart();
        }
    }

    /// <summary>
    /// A serialisable record pairing a display name and type with an interaction wrapper and its
    /// coordinator. The name and type can be set, while the two references are read-only through
    /// their properties.
    /// </summary>
    [System.Serializable]
    public struct InteractionData
    {
        public string _name;
        public Interaction.InteractionType _type;
        public Interaction _interaction;
        public InteractableObject _interactableObject;
    
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public Interaction.InteractionType InteractionType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        public Interaction InteractionComponent
        {
            get
            {
                return _interaction;
            }
        }
        public InteractableObject InteractableObject
        {
            get
            {
                return _interactableObject;
            }
        }
    }
}
