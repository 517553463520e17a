/*
 * Runs the setup sequence for registered ISceneSetup objects and decides when loaded scenes are
 * launched. A scene load marks setup as pending; once SceneLoaderAdditive reports it has finished
 * processing, Update runs every setup's beacon, awake, initialise, start and completion calls in
 * priority order, and setups that register mid-pass get a nested awake and initialise pass.
 * Afterwards a countdown of grace frames runs, and a timer periodically checks that every incoming
 * scene has awoken and no object is pending before fading in, loading actors and allowing pause
 * again. It also keeps a stack of time-of-day assets mirrored into GameState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fenlarix.rip
{
    public sealed class StageCoordinator : Singleton<StageCoordinator>
    {
        public delegate void OnSceneSetupStart();
        /// <summary>
        /// Invoked at the start of a setup pass that carries a load beacon, before any ISceneSetup
        /// call.
        /// </summary>
        public OnSceneSetupStart onSceneSetupStart;

        private List<ISceneSetup> sceneSetupInterfaces = new List<ISceneSetup>(32);
        /// <summary>
        /// Setups that register while a pass is running; they are merged into the main list and
        /// given their own nested awake and initialise pass.
        /// </summary>
        private List<ISceneSetup> sceneSetupInterfacesPending = new List<ISceneSetup>(32);

        /// <summary>
        /// The top entry is the active time of day; GameState receives the stack bottom first.
        /// </summary>
        private Stack<TimeOfDaySO> timeOfDay = new Stack<TimeOfDaySO>();

        public TimeOfDaySO TimeOfDay => this.timeOfDay.Count > 0 ? this.timeOfDay.Peek() : null;

        private bool sceneLaunched = false;
        public bool SceneLaunched => this.sceneLaunched;

        private int GracePeriodFramesSanityCheck = 0;

        private bool fadeInOnLoad = false;

        private bool performSceneSetup = false;
        private bool setupPending = false;
        /// <summary>
        /// True while setup calls are running, which diverts new registrations to the pending list.
        /// </summary>
        private bool processing = false;

        /// <summary>
        /// Scenes announced by LoadingScene and scenes that reported awake; launch waits until both
        /// counts match.
        /// </summary>
        private List<string> scenesIncoming = new List<string>();
        private List<string> scenesAwoken = new List<string>();

        private List<UnityEngine.Object> pendingList = new List<UnityEngine.Object>();

        /// <summary>
        /// NotifyStillLoading refills numGracePeriodFrames to this value; the countdown runs only
        /// while no setup is pending or in progress.
        /// </summary>
        private int maxGracePeriodFrames = 5;
        private int numGracePeriodFrames = 5;
        /// <summary>
        /// Seconds between launch readiness checks; NotifyStillLoading and every grace frame reset
        /// the timer to this.
        /// </summary>
        private float launchCheckPeriod = 0.25f;
        private float launchCheckTime = 1.0f;

        public void LoadTimeOfDayStack(TimeOfDaySO[] newTimeOfDay)
        {
            // Stack built from an array pushes in array order, so the last element ends on top;
            // the stack is saved bottom first to match.
            this.timeOfDay = new Stack<TimeOfDaySO>(newTimeOfDay);
        }

        public bool SetTimeOfDay(TimeOfDaySO newTimeOfDay, bool applyOnSet, bool pushState = false)
        {
            // Without pushState the stack is emptied, so the new value replaces all earlier
            // states.
            if(!pushState)
            {
                this.timeOfDay.Clear();
            }

            // Pushing the value already on top is skipped, so repeated sets do not grow the stack.
            // Example: stack [A], set B with pushState gives [A, B] and GameState receives {A, B};
            // setting B again changes nothing.
            if(this.timeOfDay.Count == 0 || this.timeOfDay.Peek() != newTimeOfDay)
            {
                this.timeOfDay.Push(newTimeOfDay);
                GameState.CurrentTimeOfDayStack = this.timeOfDay.Reverse().ToArray();
            }

            if(applyOnSet)
            {
                // Only flags a new setup pass; Update runs it once the additive loader has
                // finished.
                this.setupPending = true;
            }

            return true;
        }

        public bool PopTimeOfDay(bool applyOnPop)
        {
            // An empty stack returns false and leaves GameState untouched.
            if(this.timeOfDay.Count < 1)
            {
                return false;
            }

            this.timeOfDay.Pop();

            GameState.CurrentTimeOfDayStack = this.timeOfDay.Reverse().ToArray();

            if(applyOnPop)
            {
                this.setupPending = true;
            }

            return true;
        }

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();
            Singleton<StageCoordinator>.Persist = true;
        }

        private void Update()
        {
            // Tell some ISceneSetup_s that it's OK to launch the scene.
            bool doSceneLoadBeacon = false;
            // The pending flag turns into an actual pass only after the additive loader finishes,
            // and such a pass also sends the beacon.
            if(this.setupPending && Singleton<SceneLoaderAdditive>.Instance.HasFinishedProcessing)
            {
                performSceneSetup = true;
                doSceneLoadBeacon = true;
                setupPending = false;
            }

            // Delay scene setup until self and all ISceneSetups are finished with asynchronous loading, and have had their first processing frame.
            if(this.performSceneSetup)
            {
                // A pass can also run without a beacon when a registration set performSceneSetup.
                this.ExecuteSceneSetup(doSceneLoadBeacon);
            }

            // Broadcast when the scene is ready.
            if(!this.setupPending && !this.performSceneSetup)
            {
                // The grace countdown and launch checks run only in frames with no setup pending
                // or in progress.
                this.UpdateGracePeriod();

                if(!this.sceneLaunched)
                {
                    this.CheckSceneReadyToGo();
                }
            }
        }

        private void ExecuteSceneSetup(bool doSceneLoadBeacon, bool nested = false)
        {
            if(!this.performSceneSetup)
            {
                return;
            }

            // Refreshes the grace frames and launch timer, so launch is held back while setups
            // run.
            this.NotifyStillLoading("StageCoordinator, ExecuteSceneSetup");

            if(Singleton<SceneLoaderAdditive>.Instance.HasFinishedProcessing)
            {
                this.setupPending = false;
            }
            else
            {
                // finish processing the additive scene, so we can set up our scene on a fresh frame.
                setupPending = true;
                return;
            }

            if(doSceneLoadBeacon)
            {
                if(this.onSceneSetupStart != null)
                {
                    this.onSceneSetupStart();
                }
            }

            this.processing = true;

            // A nested pass runs only the setups that registered during processing.
            var sceneSetupList = (nested ? this.sceneSetupInterfacesPending : this.sceneSetupInterfaces).OrderBy((ISceneSetup sl) => sl.Priority).ToList();
            if(nested)
            {
                // Emptied before running so registrations made during this nested pass are caught
                // by the check below, which recurses again until no new setups appear.
                this.sceneSetupInterfacesPending.Clear();
            }

            if(doSceneLoadBeacon)
            {
                foreach(var sceneSetup in sceneSetupList)
                {
                    // Beacons reach all setups before any of them gets OnAwake.
                    sceneSetup.OnSceneBeacon();
                }
            }

            // All OnAwake calls finish before any OnInitialise; an exception stops the rest of
            // both loops, is only logged, and the pass carries on.
            try
            {
                foreach(var sceneSetup in sceneSetupList)
                {
                    sceneSetup.OnAwake();
                }

                foreach(var sceneSetup in sceneSetupList)
                {
                    sceneSetup.OnInitialise();
                }
            }
            catch(Exception exc)
            {
                var message = "Something catastrophic happened in ISceneSetup flow, and everything has probably now broken - FIX IMMEDIATELY!\n If possible Debug.Assert or Debug.LogError instead:\n" + exc.ToString();
                Debug.LogError(message);
            }

            // Setups registered during processing are merged and given awake and initialise in a
            // nested pass before start runs, which then includes them.
            if(this.sceneSetupInterfacesPending.Count > 0)
            {
                foreach(var sceneSetup in this.sceneSetupInterfacesPending)
                {
                    this.sceneSetupInterfaces.AddUnique(sceneSetup);
                }

                this.ExecuteSceneSetup(doSceneLoadBeacon, true);
                // Cleared after the nested pass so the merged setups are not handled twice.
                this.sceneSetupInterfacesPending.Clear();
            }

            // Only the outer pass runs start and completion, over the full merged list re-sorted
            // by priority, and then ends processing.
            if(!nested)
            {
                sceneSetupList = this.sceneSetupInterfaces.OrderBy((ISceneSetup sl) => sl.Priority).ToList();
                try
                {
                    foreach(var sceneSetup in sceneSetupList)
                    {
                        sceneSetup.OnStart();
                    }

                    foreach(var sceneSetup in sceneSetupList)
                    {
                        sceneSetup.OnSceneSetupComplete();
                    }
                }
                catch(Exception exc)
                {
                    var message = "Something catastrophic happened in ISceneSetup flow, and everything has probably now broken - FIX IMMEDIATELY!\n If possible Debug.Assert or Debug.LogError instead:\n" + exc.ToString();
                    Debug.LogError(message);
                }

                this.processing = false;

                this.performSceneSetup = false;
            }
        }

        public void RegisterSceneSetupInterface(ISceneSetup ssInterface)
        {
            this.NotifyStillLoading("StageCoordinator, RegisterSceneSetupInterface");

            // During a pass, a setup not already known waits in the pending list instead of
            // joining the list being iterated.
            if(this.processing)
            {
                if(!this.sceneSetupInterfaces.Contains(ssInterface))
                {
                    this.sceneSetupInterfacesPending.AddUnique(ssInterface);
                }
            }
            else
            {
                this.sceneSetupInterfaces.AddUnique(ssInterface);

                // A registration outside a pass schedules a setup pass for the next Update, which
                // carries no beacon unless a load is pending.
                if(this.sceneSetupInterfaces.Count > 0)
                {
                    this.performSceneSetup = true;
                }
            }
        }

        public void UnregisterSceneSetupInterface(ISceneSetup ssInterface)
        {
            this.NotifyStillLoading("StageCoordinator, UnregisterSceneSetupInterface");

            this.sceneSetupInterfaces.Remove(ssInterface);
            this.sceneSetupInterfacesPending.Remove(ssInterface);
            // Removing the last setup cancels a scheduled pass.
            if(this.sceneSetupInterfaces.Count == 0)
            {
                this.performSceneSetup = false;
            }
        }

        public void OnSceneAwakeNotification(string nameOfSceneAwoken)
        {
            UnityEngine.Debug.LogFormat("Scene '{0}' has awoken.", nameOfSceneAwoken);
            this.scenesAwoken.AddUnique(nameOfSceneAwoken);
            // Logs how many announced scenes have not yet awoken, e.g. 3 incoming and 1 awoken
            // gives 2.
            UnityEngine.Debug.LogFormat("scenes left to Load before launch: {0}", this.scenesIncoming.Count - this.scenesAwoken.Count);

            this.NotifyStillLoading("StageCoordinator, OnSceneAwakeNotification", true);

            // Runs a pass with a beacon right away, but only if one was already scheduled;
            // otherwise ExecuteSceneSetup returns at once.
            this.ExecuteSceneSetup(true);
        }

        public void LoadingExclusiveScene()
        {
        }

        public void LoadingScene(string sceneName, bool isExclusive)
        {
            this.scenesIncoming.AddUnique(sceneName);
            this.setupPending = true;
            // Any exclusive load in the batch makes launch fade in, until DoSceneReadyToGo clears
            // it.
            this.fadeInOnLoad |= isExclusive;

            UnityEngine.Debug.LogFormat("Loading Scene: {0}", sceneName);

            if(isExclusive)
            {
                if(SceneLoaderAdditive.IsGameScene(sceneName))
                {
                    GameState.CurrentScene = sceneName;
                }

                // An exclusive load resets the launch state and blocks pausing until the scene
                // launches.
                this.GracePeriodFramesSanityCheck = 0;
                this.sceneLaunched = false;

                GameState.BlockPausing(this, true);
            }

            UnityEngine.Debug.LogFormat("scenes left to Load before launch: {0}", this.scenesIncoming.Count - this.scenesAwoken.Count);
        }

        /// <summary>
        /// Restarts the grace countdown at maxGracePeriodFrames and the launch timer at
        /// launchCheckPeriod, so launch is held back while anything reports activity.
        /// </summary>
        public void NotifyStillLoading(string notifier, bool forceGraceReset = false)
        {
            this.numGracePeriodFrames = this.maxGracePeriodFrames;
            this.launchCheckTime = this.launchCheckPeriod;
        }

        private void UpdateGracePeriod()
        {
            // Force any newly attached objects to come forward a stage - setup, initialise, start - in case they were added after the finished notification was sent.
            if(this.numGracePeriodFrames <= 0)
            {
                return;
            }

            // Keeping the launch timer full during the countdown means launch checks begin only
            // after the grace frames run out.
            this.launchCheckTime = this.launchCheckPeriod;

            this.numGracePeriodFrames--;

            // Example: with 5 frames, the fifth idle frame reaches zero and sends one more
            // OnSceneSetupComplete to every setup; later frames return early until the countdown
            // is refilled.
            if(this.numGracePeriodFrames <= 0)
            {
                this.SceneReady();
            }
        }

        private void DoGracePeriodSanityCheck()
        {
            if(GracePeriodFramesSanityCheck < 300)
            {
                GracePeriodFramesSanityCheck++;
                if(GracePeriodFramesSanityCheck == 300)
                {
                    var message = "VERY LONG GRACE PERIOD! Expecting scenes to have loaded by now.";
                    if(this.scenesIncoming.Count > 0)
                    {
                        message += "\n These are the scenes still loading - Check they have a SceneConfiguration object:";
                        foreach(var sector in this.scenesIncoming)
                        {
                            message += "\n\t" + sector;
                        }
                    }
                    else
                    {
                        message += "\n Huh. All scenes have loaded. Something else has gone wrong.";
                    }
                    Debug.LogError(message);
                }
            }
        }

        private void SceneReady()
        {
            this.DoOnSceneSetupComplete();
        }

        /// <summary>
        /// Repeats only the completion call for all setups in priority order, without awake,
        /// initialise or start.
        /// </summary>
        private void DoOnSceneSetupComplete()
        {
            var sceneSetupList = this.sceneSetupInterfaces.OrderBy((ISceneSetup sl) => sl.Priority).ToList<ISceneSetup>();
            foreach(var sceneSetup in sceneSetupList)
            {
                sceneSetup.OnSceneSetupComplete();
            }
        }

        /// <summary>
        /// Objects report done=false while loading and done=true when finished; launch waits until
        /// none remain.
        /// </summary>
        public void Pending(UnityEngine.Object obj, bool done)
        {
            if(!done)
            {
                this.pendingList.AddUnique(obj);
            }
            else
            {
                pendingList.Remove(obj);
            }
        }

        private void CheckSceneReadyToGo()
        {
            // The launch timer does not advance while the additive loader is still processing.
            if(!Singleton<SceneLoaderAdditive>.Instance.HasFinishedProcessing)
            {
                return;
            }

            this.launchCheckTime -= Time.unscaledDeltaTime;
            if(launchCheckTime < 0)
            {
                this.launchCheckTime = this.launchCheckPeriod;

                var sceneLoaderAdditive = Singleton<SceneLoaderAdditive>.Instance;

                // Scenes whose status is neither loading nor loaded are dropped from both lists,
                // so they cannot hold up launch.
                var removalList = new List<string>(scenesIncoming.Count + scenesAwoken.Count);
                foreach(var sceneName in this.scenesIncoming)
                {
                    var status = sceneLoaderAdditive.GetStatus(sceneName);
                    if(status != SceneLoadStatus.eSLS_Loading && status != SceneLoadStatus.eSLS_Loaded)
                    {
                        removalList.Add(sceneName);
                    }
                }

                foreach(var sceneName in this.scenesAwoken)
                {
                    var status = sceneLoaderAdditive.GetStatus(sceneName);
                    if(status != SceneLoadStatus.eSLS_Loading && status != SceneLoadStatus.eSLS_Loaded)
                    {
                        removalList.Add(sceneName);
                    }
                }

                foreach(var scene in removalList)
                {
                    this.scenesIncoming.Remove(scene);
                    this.scenesAwoken.Remove(scene);
                }

                // Launches when every incoming scene has awoken, e.g. 3 incoming and 3 awoken
                // gives 0, and no object reported through Pending is still loading.
                if((this.scenesIncoming.Count - this.scenesAwoken.Count) == 0 && this.pendingList.Count == 0)
                {
                    // No longer waiting for any scenes to load, the current scene should 'Awaken', awaken. Go run now!
                    this.DoSceneReadyToGo();
                }
            }
        }

        private void DoSceneReadyToGo()
        {
            Singleton<FadeOut>.Instance.ForceLockFade(false, false);

            if(fadeInOnLoad)
            {
                Singleton<FadeOut>.Instance.TriggerLoadingFadeIn();
                this.fadeInOnLoad = false;
            }

            // Actors are loaded only once every incoming scene has awoken and nothing is pending.
            Singleton<ActorList>.Instance.Load();

            // Stops further readiness checks in Update until an exclusive load resets this.
            this.sceneLaunched = true;

            GameState.BlockPausing(this, false);

            Debug.Log("SCENE LAUNCHED!!!!!");
        }
    }
}
