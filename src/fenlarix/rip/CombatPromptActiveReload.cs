/*
 * A timed bar prompt in which a reticule sweeps across promptRect while dodge and strike segments
 * sit at chosen fractions of the bar; a left click or the timer running out decides which segment
 * the reticule is over. Setup waits until the end of the first frame, sizes each segment from its
 * length fraction, hides everything and places the segments. ActivatePrompt stores an id, shows
 * the images, resets the reticule and starts the timer. Update advances currentTime and passes
 * progress to the reticule, and EvaluateState plays colour, animation and sound feedback, then
 * passes the result to the registered callback. On a later frame Update sees the resolved state
 * and shuts the prompt down, which also disables the parent Canvas.
 */
namespace fenlarix.rip
{
	
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Timeline;

	public sealed class CombatPromptActiveReload : MonoBehaviour 
	{
		/// <summary>
		/// One serialized bar segment: rect is the segment's RectTransform, length its width as a
		/// 0–1 fraction of the parent bar, and color the tint the reticule takes when it resolves
		/// on this segment.
		/// </summary>
		[System.Serializable]
		public struct ActiveReloadBarPart
		{
			public RectTransform rect;
			[Tooltip("Length of the bar as a percentage of the parent bar")]
			[Range(0.0f, 1.0f)]
			public float length;
			public float sweetspot;
			public Color color;
		}

		[SerializeField]
		private ActiveReloadBarPart backBar;
		[SerializeField]
		private ActiveReloadBarPart dodgeBar;
		[SerializeField]
		private ActiveReloadBarPart strikeBar;

		[SerializeField]
		private CombatPromptActiveReloadReticule reticule = null;

		// Positioning
		[SerializeField]
		private float speedFactor = 1.0f;

		/// <summary>
		/// Both segments sit at the middle of the bar until SetPositions supplies other fractions.
		/// </summary>
		private float dodgePos = 0.5f;
		private float strikePos = 0.5f;

		// Width on the prompt where the reticule can move within
		private float dodgeActiveAreaBoundsWidth;
		private float strikeActiveAreaBoundsWidth;
		[SerializeField]
		private RectTransform promptRect = null;

		private eActiveReloadCombatPromptState currentState;
		/// <summary>
		/// duration is in timer units advanced by deltaTime times speedFactor, and progress is
		/// currentTime / duration, so it runs from 0 to 1.
		/// </summary>
		private float duration;
		private float currentTime;
		private float progress;
		private bool active;

		/// <summary>
		/// Stays -1 until the first ActivatePrompt and is exposed through id.
		/// </summary>
		private int activationID = -1;

		public eActiveReloadCombatPromptState state
		{
			get { return currentState; }
		}

		public int id
		{
			get { return activationID; }
		}
	
		private event ActiveReloadCallback OnEventTriggered;

		void Awake()
		{
			// Deferring setup until the end of the first frame means the RectTransform sizes read
			// in SetUpCombatPrompt come from a completed layout.
			StartCoroutine(InitialiseAfterFirstFrame());
		}

		void Update()
		{
			if (active)
			{
				// The click is checked before the timer, so a click is judged against the progress
				// stored on the previous frame.
				CheckForClick();

				if (eActiveReloadCombatPromptState.Unresolved == currentState)
				{
					// Example: with duration 2 and speedFactor 1.5 the bar fills in about 1.33
					// seconds of real time.
					currentTime += (Time.deltaTime * speedFactor);
					// When time runs out, progress still holds last frame's value just under 1,
					// and EvaluateState judges that position.
					if (currentTime > duration)
					{
						EvaluateState();
					}
					else
					{
						progress = currentTime / duration;
						if (reticule)
						{
							reticule.UpdateProgress(progress, Color.white);
						}
					}
				}
				else
				{
					// Runs on the frame after EvaluateState set a result, so that result's
					// feedback has already started before teardown.
					ShutDownPrompt();
					AkSoundEngine.PostEvent(AkEventId.PLAY_COMBAT_BAR_CLOSE, gameObject);
				}
			}
		}

		public void SetPosition(Vector2 newPos)
		{
			RectTransform rect = GetComponent<RectTransform>();
			if (rect)
			{
				rect.localPosition = newPos;
			}
		}

		IEnumerator InitialiseAfterFirstFrame()
		{
			yield return new WaitForEndOfFrame();

			Initialise();
		}

		void Initialise()
		{
			// Can do it like this because the following are children of the parent bar in the hierarchy
			SetUpCombatPrompt();

			if (reticule)
			{
				reticule.gameObject.SetActive(false);
			}

			ShutDownPrompt();
			
			UpdatePositions();
		}

		void SetUpCombatPrompt()
		{
			// Retrieve the parentObject's total width to calculate where to position the dodgeBar

			RectTransform rect = dodgeBar.rect.parent.GetComponentInChildren<RectTransform>(true); // active bar
			// GetComponentInChildren checks the object itself first, so rect is the parent bar's
			// own RectTransform and this is its full width.
			dodgeActiveAreaBoundsWidth = rect.rect.size.x;

			// With stretched anchors a negative sizeDelta.x shrinks the segment below its parent's
			// width. Example: parent 400 and length 0.25 give -(400 - 100) = -300, leaving a
			// 100-wide segment.
			dodgeBar.rect.sizeDelta = new Vector2((-(rect.rect.size.x - (rect.rect.size.x * dodgeBar.length))), dodgeBar.rect.sizeDelta.y);

			rect = strikeBar.rect.parent.GetComponentInChildren<RectTransform>(true); // active bar
			strikeActiveAreaBoundsWidth = rect.rect.size.x;

			strikeBar.rect.sizeDelta = new Vector2((-(rect.rect.size.x - (rect.rect.size.x * strikeBar.length))), strikeBar.rect.sizeDelta.y);
		}

		public void SetUpCombatPrompt(ActiveReloadBarData barData)
		{
		}

		void RandomisePosition()
		{
			float dodgeBarWidth = dodgeBar.rect.rect.size.x;

			// The left offset is chosen so the whole segment fits. Example: bounds 400 and segment
			// width 100 give a range of 0 to 300.
			float position = Random.Range(0.0f, (dodgeActiveAreaBoundsWidth - dodgeBarWidth));
			dodgeBar.rect.offsetMin = new Vector2(position, dodgeBar.rect.offsetMin.y);
			// offsetMax.x is set so the right edge sits at position plus width. Example: position
			// 120 gives -(400 - 120) + 100 = -180, a right edge at 220.
			dodgeBar.rect.offsetMax = new Vector2(-(dodgeActiveAreaBoundsWidth - position) + dodgeBarWidth, dodgeBar.rect.offsetMax.y);
		}

		// Set what percentage across the bar the bar components should be placed.  ( 0 is beginning, 0.5 is middle, 1 is end )
		public void SetPositions(float inDodgePos, float inStrikePos)
		{
			dodgePos = inDodgePos;
			strikePos = inStrikePos;
		}

		void UpdatePositions()
		{
			float dodgeBarWidth = dodgeBar.rect.rect.size.x;
			float strikeBarWidth = strikeBar.rect.rect.size.x;

			// Centres the segment on the fraction, then clamps it inside the bar. Example: bounds
			// 400, dodgePos 0.9 and width 100 give 360 - 50 = 310, clamped to 300 so the segment
			// ends at the bar's edge.
			float position = (dodgeActiveAreaBoundsWidth * dodgePos) - (dodgeBarWidth * 0.5f);
			position = Mathf.Clamp(position, 0.0f, dodgeActiveAreaBoundsWidth - dodgeBarWidth);

			dodgeBar.rect.offsetMin = new Vector2(position, dodgeBar.rect.offsetMin.y);
			dodgeBar.rect.offsetMax = new Vector2(-(dodgeActiveAreaBoundsWidth - position) + dodgeBarWidth, dodgeBar.rect.offsetMax.y);

			float positionStrike = (strikeActiveAreaBoundsWidth * strikePos) - (strikeBarWidth * 0.5f);
			positionStrike = Mathf.Clamp(positionStrike, 0.0f, strikeActiveAreaBoundsWidth - strikeBarWidth);

			strikeBar.rect.offsetMin = new Vector2(positionStrike, strikeBar.rect.offsetMin.y);
			strikeBar.rect.offsetMax = new Vector2(-(strikeActiveAreaBoundsWidth - positionStrike) + strikeBarWidth, strikeBar.rect.offsetMax.y);
		}

	    /// <summary>
	    /// Does nothing once active is cleared. Otherwise it records the result, tints and animates
	    /// the reticule in the chosen segment's colour, posts the matching sound, and then notifies
	    /// the callback.
	    /// </summary>
	    void EvaluateState()
		{
			if (active)
			{
				currentState = CalculateCurrentStateFromReticulePosition();

				switch (currentState)
				{
					case eActiveReloadCombatPromptState.MissSelected:
						reticule.Miss(backBar.color);
						AkSoundEngine.PostEvent(AkEventId.PLAY_COMBAT_BAR_HIT_FAIL, gameObject);
						break;
					case eActiveReloadCombatPromptState.DodgeSelected:
						AkSoundEngine.PostEvent(AkEventId.PLAY_COMBAT_BAR_HIT_DODGE, gameObject);
						reticule.Dodge(dodgeBar.color);
						break;
					case eActiveReloadCombatPromptState.StrikeSelected:
						reticule.Strike(strikeBar.color);
						AkSoundEngine.PostEvent(AkEventId.PLAY_COMBAT_BAR_HIT_SUCESS, gameObject);
						break;
				}

				// The callback receives only the resolved state; the id property tells which
				// activation it belongs to.
				if (OnEventTriggered != null)
				{
					OnEventTriggered(currentState);
				}
			}
		}

		eActiveReloadCombatPromptState CalculateCurrentStateFromReticulePosition()
		{
			eActiveReloadCombatPromptState retVal = eActiveReloadCombatPromptState.MissSelected;

			if (promptRect)
			{
				// Converts 0–1 progress into a distance from the left of promptRect. Example:
				// progress 0.3 on a 400-wide prompt gives 120.
				float reticulePos = (progress * promptRect.rect.width);

				// Strike is tested first, so where the two segments overlap, strike wins. Its left
				// edge adds the dodge segment's offset, treating the strike offset as measured
				// from the dodge segment's left edge.
				if (ReticuleIsInside(strikeBar, strikeBar.rect.offsetMin.x + dodgeBar.rect.offsetMin.x, reticulePos, promptRect.rect.width ) )
				{
					retVal = eActiveReloadCombatPromptState.StrikeSelected;
				}
				else if (ReticuleIsInside(dodgeBar, dodgeBar.rect.offsetMin.x, reticulePos, promptRect.rect.width))
				{
					retVal = eActiveReloadCombatPromptState.DodgeSelected;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Both edges are inclusive. Example: south 120 and a width of 100 accept positions 120 to
		/// 220.
		/// </summary>
		bool ReticuleIsInside(ActiveReloadBarPart part, float partOffsetFromActiveArea, float reticulePos, float activeReloadPromptWidth)
		{
			float south = partOffsetFromActiveArea;
			float north = south + part.rect.rect.width;

			if (reticulePos >= south && reticulePos <= north)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Hides all three segment images, asks the reticule to play out its deactivation, and then
		/// through Enable(false) clears active so Update stops processing.
		/// </summary>
		void ShutDownPrompt()
		{
			Image image = null;

			image = backBar.rect.GetComponent<Image>();
			if (image != null)
			{
				image.enabled = false;
			}

			image = dodgeBar.rect.GetComponent<Image>();
			if (image != null)
			{
				image.enabled = false;
			}

			image = strikeBar.rect.GetComponent<Image>();
			if (image != null)
			{
				image.enabled = false;
			}

			if (reticule)
			{
				reticule.RequestDeactivation();
			}

			Enable(false);
		}

		/// <summary>
		/// Clears the timer and result without hiding anything or changing activationID.
		/// </summary>
		public void ResetPrompt()
		{
			currentState = eActiveReloadCombatPromptState.Unresolved;
			currentTime = 0.0f;
			active = false;
		}

		/// <summary>
		/// Positions are applied before activation so the segments are already in place when their
		/// images are enabled.
		/// </summary>
		public void ActivatePrompt(int id, float time, float dodgeBarPos, float strikeBarPos)
		{
			SetPositions(dodgeBarPos, strikeBarPos);
			UpdatePositions();

			ActivatePrompt(id, time);
		}

		public void ActivatePrompt(int id, float time)
		{
			activationID = id;

			Image image = null;

			image = backBar.rect.GetComponent<Image>();
			if (image != null)
			{
				image.enabled = true;
			}

			image = dodgeBar.rect.GetComponent<Image>();
			if (image != null)
			{
				image.enabled = true;
			}

			image = strikeBar.rect.GetComponent<Image>();
			if (image != null)
			{
				image.enabled = true;
			}

			if (reticule)
			{
				reticule.gameObject.SetActive(true);

				// The reticule travels left to right along promptRect's horizontal centre line, in
				// promptRect's local coordinates.
				Vector2 minPos = new Vector2(promptRect.rect.min.x, promptRect.rect.center.y);
				Vector2 maxPos = new Vector2(promptRect.rect.max.x, promptRect.rect.center.y);
				reticule.Reset(minPos, maxPos);
			}

			duration = time;
			currentTime = 0.0f;
			currentState = eActiveReloadCombatPromptState.Unresolved;
			active = true;

			Enable(true);
			AkSoundEngine.PostEvent(AkEventId.PLAY_COMBAT_BAR_APPEAR, gameObject);
		}

		public void PromptClicked()
		{
		}

		void CheckForClick()
		{
			if (!active)
			{
				return;
			}

			if (Input.GetMouseButtonDown(0))
			{
				EvaluateState();
			}
		}

		/// <summary>
		/// Removing before adding keeps the same callback from being registered twice; removing one
		/// that isn't registered has no effect.
		/// </summary>
		public void SetEventCallback(ActiveReloadCallback callback)
		{
			OnEventTriggered -= callback;
			OnEventTriggered += callback;
		}

		/// <summary>
		/// Passing true does not set active, which only ActivatePrompt does. The whole parent
		/// Canvas is toggled, so everything under that Canvas shows or hides with the prompt.
		/// </summary>
		public void Enable(bool enabled)
		{
			if (!enabled)
			{
				active = false;
			}

			Canvas parentCanvas = GetComponentInParent<Canvas>();
			if (parentCanvas)
			{
				parentCanvas.enabled = enabled;
			}
		}
	}
}
