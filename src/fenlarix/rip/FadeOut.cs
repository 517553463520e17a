/*
 * Drives a persistent full-screen fade curtain. Init instantiates the fade prefab once, and the
 * public trigger methods turn requests into FadeSegmentData entries in a queue that Update works
 * through one at a time. Each segment steps from Inactive to Transitioning to Completing to Done,
 * moving the overlay CanvasGroup alpha at a constant rate on unscaled time. A finished head is
 * dequeued only while another segment waits behind it. Adding a segment usually marks the queue as
 * terminating, so AddToQueue replaces the running fade, sometimes with a short bridging fade
 * first, and a Lock segment freezes all processing through fadeLocked until a trigger or
 * ForceLockFade clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace fenlarix.rip
{
	public sealed class FadeOut : Singleton<FadeOut>
	{
		//=======================
		// ENUMS
		//=======================
		private enum FadeoutState
		{
			Inactive,
			Transitioning,
			Completing,
			Done,
			Lock
		}

		/// <summary>
		/// Of these values, TriggerLoadingFade acts only on OutToBlack and SnapToBlack; any other
		/// value adds nothing.
		/// </summary>
		public enum FadeType
		{
			None,
			OutToBlack,
			InFromBlack,
			OutThenIn,
			SnapToBlack,
			Default,
			InFromWhite,
			NoChange
		}
		
		[System.Serializable]
		public enum FadeoutBG
		{
			//index corresponds to index in overlayData.backdrops
			Black = 0,
			MenuBackground = 1,
			White = 2,
		}

		//=======================
		// PRIVATE MEMBERS
		//=======================
		private GameObject fadeOutGO;
		/// <summary>
		/// Duration in seconds used by the parameterless triggers and by all loading fades.
		/// </summary>
		[SerializeField] private float defaultFadeTime = 1.5f;
		
		private LoadingScreenBehaviour loadingScreenBehaviour;
		private float currentFadeDuration;
		private FadeOutData overlayData;
		private CanvasGroup overlay;
		private CanvasGroup fadeoutCurtainItems;
		/// <summary>
		/// Overlay alpha read right after Init sets up the prefab. Fade-ins and CancelFade return
		/// the overlay to this value, not to zero.
		/// </summary>
		private float curtainOriginalAlpha;
		/// <summary>
		/// When true, Update returns at once, so no segment advances and the loading items are not
		/// updated; IsFading also reports false.
		/// </summary>
		private bool fadeLocked;

		private bool _isInitialised;
		/// <summary>
		/// Copied from the running segment. When false, UpdateLoadingItems keeps the loading items
		/// fully transparent.
		/// </summary>
		private bool showingScreenItems = false;
		private bool alreadyAwake = false;

		private readonly float timeBeforeDisplayLoadingText = 1f;

		//=======================
		// FADE QUEUE SEGMENTS
		//=======================
		private sealed class FadeSegmentData
		{
			public float fadeDuration;
			public float currentDuration;
			public float startAlpha;
			public float targetAlpha;
			public int backgroundIndex;
			public bool showScreenItems;
			public FadeoutState state;
			public bool terminating;
		}

		private Queue<FadeSegmentData> fadeSegmentQueue = new Queue<FadeSegmentData>();//Current and target alphas
		/// <summary>
		/// -1 matches no backdrop, so the first SetCurtainBackground call always applies.
		/// </summary>
		private int currentBackgroundIndex = -1;

		//=======================
		// LONO CYCLE METHODS
		//=======================
		protected override void AwakeSingleton()
		{
			base.AwakeSingleton();
			Persist = true;
		}
		
		private void Start()
		{
			Init();
		}

		private void Init()
		{
			// Guard so the prefab is instantiated only once.
			if (_isInitialised) return;
			
			//Find the fade out prefab
			string resourcePath = "Prefabs/UI/FadeOutPrefab";
			GameObject fadeOutPrefab = Resources.Load<GameObject>(resourcePath);
			GameObject fadeOutInstantiated = Instantiate(fadeOutPrefab);
			
			// The true argument includes inactive children, so components on disabled prefab
			// objects are still found.
			loadingScreenBehaviour = fadeOutInstantiated.GetComponentInChildren<LoadingScreenBehaviour>(true);
			loadingScreenBehaviour.Enable();
			DontDestroyOnLoad(fadeOutInstantiated);
			
			//Set up fade control
			overlayData = fadeOutInstantiated.GetComponentInChildren<FadeOutData>(true);
			overlay = overlayData.overlay;
			// Starts on backdrop 0, the Black one.
			SetCurtainBackground(0);

			fadeoutCurtainItems = overlayData.loadingItems;
			curtainOriginalAlpha = GetCurrentOverlayAlpha();

			_isInitialised = true;
		}
		
		private void SetCurtainBackground(int index)
		{
			// Skips the loop when this backdrop is already shown. An index outside backdrops
			// leaves every backdrop at alpha 0.
			if (index == currentBackgroundIndex) return;
			currentBackgroundIndex = index;
			for (int i = 0; i < overlayData.backdrops.Length; ++i)
			{
				float alpha = 0f;
				if (i == currentBackgroundIndex)
				{
					alpha = 1f;
				}
				overlayData.backdrops[i].alpha = alpha;
			}
		}

		/// <summary>
		/// backgroundIndex and showScreenItems are left at 0 and false, giving the Black backdrop
		/// with no loading items.
		/// </summary>
		private FadeSegmentData CreateFadeDataBlob()//Default transition data
		{
			return new FadeSegmentData()
			{
				fadeDuration = 0f,
				startAlpha = 1f,
				targetAlpha = 1f,
				currentDuration = 0f,
				state = FadeoutState.Inactive,
				terminating = false
			};
		}

		//Fadeout is best called explicitly.
		//We wouldn't want it to be called every frame - though we could with 
		//some form of smaller dynamic fades
		private void Update()
		{
			// While locked nothing advances, including the loading items, whose alpha stays as
			// last set.
			if (fadeLocked) return;
			//If we've finished fading out then we can clear the queue
			if (fadeSegmentQueue.Count > 1 && fadeSegmentQueue.Peek().state == FadeoutState.Done)
			{
				fadeSegmentQueue.Dequeue();
			}

			//Get the data and do a fade if we're in a fade
			if (fadeSegmentQueue.Count > 0)
			{
				if (IsFading())
				{
					currentFadeDuration += Time.unscaledDeltaTime;
				}

				// CheckState runs before PerformFade, so a new segment turns Transitioning and
				// takes its first step in the same frame. A segment whose time ran out spends one
				// frame in Completing without moving the overlay.
				CheckState(fadeSegmentQueue.Peek());
				PerformFade(fadeSegmentQueue.Peek());
			}

			UpdateLoadingItems();
		}

		private void UpdateLoadingItems()
		{
			if (fadeoutCurtainItems == null) return;

			if (!showingScreenItems)
			{
				fadeoutCurtainItems.alpha = 0f;
				return;
			}
			
			//As you see more of the screen, the alpha slowly fades in - the items aren't instant
			float a1 = overlayData.loadingItemsFadeThresholdMin;
			float a2 = overlayData.loadingItemsFadeThresholdMax;

			// Equal thresholds would divide by zero below, so the items keep their last alpha.
			if (a2 == a1) return;
			float alpha = a1;

			if (null != overlay)
			{
				if (overlay.alpha > a1)
				{
					alpha = overlay.alpha;
				}
				
				if (overlay.alpha > a2)
				{
					alpha = a2;
				}
			}
			
			// Maps overlay alpha from the min..max range to 0..1. With the defaults 0.5 and 1, an
			// overlay at 0.75 gives 0.5. Anything at or below 0.5, or a missing overlay, gives 0.
			float overlayLoadingAlpha = (alpha - a1) / (a2 - a1);
			
			fadeoutCurtainItems.alpha = overlayLoadingAlpha;
		}

		private void CheckState(FadeSegmentData data)
		{
			if (data == null) return;
			
			if (data.state == FadeoutState.Inactive)
			{
				UpdateState(data, FadeoutState.Transitioning);
			}
			else if (data.state == FadeoutState.Transitioning)
			{
				// Transitioning ends once the countdown in DoSegmentTransition reaches zero or
				// below.
				if (data.currentDuration <= 0)
				{
					UpdateState(data, FadeoutState.Completing);
				}
			}
			else if (data.state == FadeoutState.Completing)
			{
				UpdateState(data, FadeoutState.Done);
			}
		}
		
		private void UpdateState(FadeSegmentData data, FadeoutState newState)
		{
			if (data.state == newState) return;
			
			data.state = newState;
		}

		private void PerformFade(FadeSegmentData data)
		{
			if (data == null) return;
			
			switch (data.state)
			{
				case FadeoutState.Transitioning:
				{
					DoSegmentTransition(data);
					break;
				}
				case FadeoutState.Lock:
				{
					DoSegmentLock(data);
					break;
				}
			}
		}

		private void DoSegmentTransition(FadeSegmentData data)
		{
			if (data == null) return;
			
			if (overlay)
			{
				SetCurtainBackground(data.backgroundIndex);
				showingScreenItems = data.showScreenItems;

				if (data.fadeDuration > 0)
				{
					//Fading in/outs
					float alpha = GetCurrentOverlayAlpha();
					
					// Steps from the overlay's current alpha, not startAlpha, and clamps only to
					// 0..1, so the segment ends by time rather than by reaching targetAlpha.
					// Example: 0 to 1 over 1.5 s is about 0.667 per second, roughly 0.011 per
					// frame at 60 fps. A hold segment with equal alphas has rate 0.
					float rate = (data.targetAlpha - data.startAlpha) / (data.fadeDuration);
					float newAlpha = alpha + (rate) * Time.unscaledDeltaTime;
					
					newAlpha = Mathf.Clamp01(newAlpha);
				
					//apply the changes
					if (null != overlay)
					{
						overlay.alpha = newAlpha;
					}
				}

				else if (null != overlay)//Instant in/outs
				{
					overlay.alpha = data.targetAlpha;
				}
			}
			
			// Counts down even without an overlay, so segments still finish.
			data.currentDuration -= Time.unscaledDeltaTime;
		}

		private void DoSegmentLock(FadeSegmentData data)
		{
			if (data.state == FadeoutState.Done) return;

			data.fadeDuration = 0f;
			data.currentDuration = 0f;
			data.startAlpha = GetCurrentOverlayAlpha();
			data.targetAlpha = data.startAlpha;
			UpdateState(data, FadeoutState.Done);
			// Stops Update from then on. The Done lock segment stays queued and IsFading returns
			// false until fadeLocked is cleared.
			fadeLocked = true;
		}

		/// <summary>
		/// Marks every queued segment so the next AddToQueue replaces them instead of appending.
		/// </summary>
		private void InvalidateQueue()
		{
			foreach (FadeSegmentData segment in fadeSegmentQueue)
			{
				segment.terminating = true;
			}
		}
		
		private void AddFadeSegment(float duration, float alphaStart, float alphaEnd, FadeoutBG background, bool showScreenItems, bool invalidateQueue = true)
		{
			FadeSegmentData blob = CreateFadeDataBlob();
			blob.fadeDuration = duration;
			blob.currentDuration = blob.fadeDuration;
			blob.startAlpha = alphaStart;
			blob.targetAlpha = alphaEnd;
			blob.backgroundIndex = GetBackgroundIndexFromType(background);
			blob.showScreenItems = showScreenItems;

			// Passing false appends after whatever is queued, which TriggerTimedFade relies on for
			// its later segments.
			if (invalidateQueue)
			{
				InvalidateQueue();
			}
			AddToQueue(blob);
		}
		
		//this is only a helper function
		//Set up the index of the background to be used in fading
		private int GetBackgroundIndexFromType(FadeoutBG type)
		{
			int index = (int) type;
			return index;
		}

		private void AddLockSegment(bool invalidateQueue = false)
		{
			FadeSegmentData blob = CreateFadeDataBlob();
			// CheckState never reaches Lock, so this state makes PerformFade run DoSegmentLock
			// once the segment becomes the head. By default it is appended behind the fade before
			// it rather than replacing it.
			blob.state = FadeoutState.Lock;

			if (invalidateQueue)
			{
				InvalidateQueue();
			}
			AddToQueue(blob);
		}

		private void AddToQueue(FadeSegmentData newFade)
		{
			if (newFade == null) return;
			
			//Foxtrotting around with this so we can override the current fade if needed
			if (fadeSegmentQueue.Count > 0 && fadeSegmentQueue.Peek() != null && fadeSegmentQueue.Peek().terminating)
			{
				Debug.Log($"Fade: Overriding current fade");
				FadeSegmentData reverse = fadeSegmentQueue.Dequeue();
				// A started head is reused as a 0.1 s fade from the current alpha to the new
				// segment's start alpha, keeping its backdrop and loading-item settings, so the
				// new fade does not jump. Example: a fade-out interrupted at 0.6 by TriggerFadeIn,
				// which starts at 1, first bridges 0.6 to 1. An unstarted head, or one whose new
				// start already matches the overlay, is dropped.
				if (reverse != null && reverse.state != FadeoutState.Inactive && newFade.startAlpha != GetCurrentOverlayAlpha())
				{
					reverse.fadeDuration = 0.1f;
					reverse.currentDuration = reverse.fadeDuration;
					//reverse out for 0.1f
					reverse.startAlpha = GetCurrentOverlayAlpha();
					reverse.targetAlpha = newFade.startAlpha;
					reverse.state = FadeoutState.Inactive;
					reverse.terminating = false;
				}
				else
				{
					reverse = null;
				}
				
				fadeSegmentQueue.Clear();
				if (reverse != null)
				{
					fadeSegmentQueue.Enqueue(reverse);
				}
			}

			fadeSegmentQueue.Enqueue(newFade);
		}

		public void TriggerFadeOut()// Can be called from other scripts
		{
			TriggerFadeOut(defaultFadeTime);
		}

		public void TriggerFadeIn()
		{
			TriggerFadeIn(defaultFadeTime);
		}

		public void TriggerFadeOut(float duration)
		{
			TriggerFadeOut(duration, FadeoutBG.Black);
		}

		public void TriggerFadeIn(float duration)
		{
			TriggerFadeIn(duration, FadeoutBG.Black);
		}
		
		public void TriggerFadeOut(float duration, FadeoutBG fadeBackdrop)
		{
			// Starts from the current alpha, so interrupting another fade never adds a bridge
			// segment.
			AddFadeSegment(duration, GetCurrentOverlayAlpha(), 1f, fadeBackdrop, false);
		}

		public void TriggerFadeIn(float duration, FadeoutBG fadeBackdrop)
		{
			// Starts at 1, so when it interrupts a started segment while the overlay is below 1, a
			// 0.1 s bridge up to 1 runs first.
			AddFadeSegment(duration, 1f, curtainOriginalAlpha, fadeBackdrop, false);
		}

		//Timed fade: fade out, hold on the backdrop, then fade back in
		public void TriggerTimedFade(float fadeOutTime, float blackoutTime, float fadeInTime, FadeoutBG fadeBackdrop)
		{
			//Add all the various segments for a timed fade
			InvalidateQueue();
			
			// The InvalidateQueue call above makes whichever segment is added first replace the
			// queue, even when fadeOutTime is 0 and that first segment is added with
			// invalidateQueue false. Any time that is 0 or less skips its segment. For example,
			// times 1, 2 and 1 queue a fade out, a 2 s hold at full alpha and a fade in.
			if (fadeOutTime > 0f)
			{
				AddFadeSegment(fadeOutTime, GetCurrentOverlayAlpha(), 1f, fadeBackdrop, false, true);
			}

			if (blackoutTime > 0f)
			{
				AddFadeSegment(blackoutTime, 1f, 1f, fadeBackdrop, false, false);
			}
			
			if (fadeInTime > 0f)
			{
				AddFadeSegment(fadeInTime, 1f, curtainOriginalAlpha, fadeBackdrop, false, false);
			}
			
			Debug.Log($"FADE:  Timed Fade created");
		}

		public void CancelFade()
		{
			Debug.Log($"FADE:  cancelled");
			// A zero-duration segment that snaps to curtainOriginalAlpha. If the interrupted
			// segment had started and the overlay differs, a 0.1 s bridge to that alpha runs
			// first.
			AddFadeSegment(0f, curtainOriginalAlpha, curtainOriginalAlpha, FadeoutBG.Black, false, true);
		}

		public bool IsFading()
		{
			if (fadeLocked) return false;
			
			bool busy = false;
			if (fadeSegmentQueue.Count > 0 && fadeSegmentQueue.Peek() != null)
			{
				FadeoutState state = fadeSegmentQueue.Peek().state;
				// A Lock head counts as idle because the queue is frozen there.
				busy = (state != FadeoutState.Done && state != FadeoutState.Lock);
			}
			return busy;
		}

		public void ForceLockFade(bool locked, bool clearFades)
		{
			// Clearing with locked false leaves the overlay at its current alpha, since no segment
			// remains to move it.
			fadeLocked = locked;
			if (clearFades)
			{
				fadeSegmentQueue.Clear();
			}
		}
		
		//Trying to enable new style loading screen fade
		public void TriggerLoadingFade(FadeType style)
		{
			// Unlocks first so queued segments run again. A FadeType other than the two below
			// returns without adding a segment or a lock.
			fadeLocked = false;
			switch (style)
			{
				case FadeType.OutToBlack:
				{
					AddFadeSegment(defaultFadeTime, GetCurrentOverlayAlpha(), 1f, FadeoutBG.Black, true);
					break;
				}
				case FadeType.SnapToBlack:
				{
					AddFadeSegment(0.01f, GetCurrentOverlayAlpha(), 1f, FadeoutBG.Black, true);
					break;
				}
				default:
				{
					return;
				}
			}
			
			// Appended after the fade, so the overlay holds at black with loading items shown
			// until a later trigger or ForceLockFade unlocks it.
			AddLockSegment();
		}

		public void TriggerLoadingFadeOut()
		{
			fadeLocked = false;
			AddFadeSegment(defaultFadeTime, GetCurrentOverlayAlpha(), 1f, FadeoutBG.Black, true);
			AddLockSegment();
		}

		public void TriggerLoadingFadeIn()
		{
			fadeLocked = false;
			// Clearing first removes any lock or finished head, so AddToQueue finds nothing
			// terminating and no bridge is added.
			fadeSegmentQueue.Clear();
			AddFadeSegment(defaultFadeTime, 1f, curtainOriginalAlpha, FadeoutBG.Black, true);
		}

		private float GetCurrentOverlayAlpha()
		{
			if (null != overlay)
			{
				return overlay.alpha;
			}

			// Returning 0 before Init makes fades requested that early start from 0.
			return 0f;
		}
	}
}
