/*
 * Runs the reticule's life cycle as a small state machine advanced in Update. Reset places it at
 * the start and marks it Activating, and the next Update shows the part images and moves it to
 * Active. While Active, its position follows the progress given to UpdateProgress. Strike, Dodge
 * and Miss tint the parts and fire Animator triggers. After RequestDeactivation,
 * ProcessDeactivation waits for the Animator to run an animation back to its None or Empty state,
 * or for a 0.25 second fallback timer, and then Disable hides every part.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace fenlarix.rip
{
	public sealed class CombatPromptActiveReloadReticule : MonoBehaviour
	{
		[System.Serializable]
		public struct ActiveReloadReticulePart
		{
			public RectTransform rect;
			public float rpm;
			/// <summary>
			/// Z angle in degrees that Reset applies to the part.
			/// </summary>
			public float initialRotation;
		}
		enum eReticuleState
		{
			eRS_Inactive,
			eRS_Activating,
			eRS_Active,
			eRS_DeactivationPending,
			eRS_Deactivating
		}

		[SerializeField]
		private List<ActiveReloadReticulePart> parts;

		private float progress;

		Vector2 minPos = Vector2.zero;
		Vector2 maxPos = Vector2.zero;

		eReticuleState state = eReticuleState.eRS_Inactive;

		/// <summary>
		/// The fallback countdown runs only while deactivation is pending. It ends deactivation
		/// after 0.25 seconds if the Animator never leaves its None state or there is no Animator.
		/// </summary>
		bool useSanityTimer = false;
		const float sanityTimerDuration = 0.25f;
		float sanityTimer = 0.0f;

		void Start()
		{

		}

		void Update()
		{
			switch (state)
			{
				case eReticuleState.eRS_Activating:
					ActivateReticule();
					break;

				case eReticuleState.eRS_Active:
					// Example: minPos x -200, maxPos x 200 and progress 0.5 put the reticule at x
					// 0. Vector2 values convert to Vector3 with z set to 0.
					transform.localPosition = Vector3.Lerp(minPos, maxPos, progress);
					break;

				case eReticuleState.eRS_DeactivationPending:
				case eReticuleState.eRS_Deactivating:
					ProcessDeactivation();
					break;
			}
		}

		public void ActivateReticule()
		{
			foreach (ActiveReloadReticulePart part in parts)
			{
				Image image = part.rect.GetComponent<Image>();
				if (image != null)
				{
					image.gameObject.SetActive(true);
					image.enabled = true;
				}
			}

			state = eReticuleState.eRS_Active;
		}

		void ProcessDeactivation()
		{
			Animator animator = GetComponent<Animator>();
			// The Animator is optional, as in Reset and the result methods; without one only the
			// fallback timer applies.
			AnimatorStateInfo info = animator ? animator.GetCurrentAnimatorStateInfo(0) : default(AnimatorStateInfo);
						
			if (animator && eReticuleState.eRS_DeactivationPending == state)
			{
				// Leaving the None state shows that a deactivation animation has begun.
				if (!info.IsName("None"))
				{
					state = eReticuleState.eRS_Deactivating;
				}
			}
			else if (animator && eReticuleState.eRS_Deactivating == state)
			{
				// Returning to None or Empty shows that the animation has finished;
				// AnimEventDeactivate can also end this phase.
				if (info.IsName("None") || info.IsName("Empty"))
				{
					Disable();
				}
			}

			// Once the state has become Deactivating this block is skipped, so only the Animator
			// check or the animation event can finish.
			if (eReticuleState.eRS_DeactivationPending == state)
			{
				if (useSanityTimer)
				{
					sanityTimer -= Time.deltaTime;

					if (sanityTimer < 0.0f)
					{
						Disable();
						useSanityTimer = false;
					}
				}
			}
		}

		void Disable()
		{
			foreach (ActiveReloadReticulePart part in parts)
			{
				Image image = part.rect.GetComponent<Image>();
				if (image != null)
				{
					image.gameObject.SetActive(false);
					image.enabled = false;
				}
			}

			state = eReticuleState.eRS_Inactive;
		}

		public void Reset(Vector2 inMinPos, Vector2 inMaxPos)
		{
			minPos = inMinPos;
			maxPos = inMaxPos;

			foreach (ActiveReloadReticulePart part in parts)
			{
				// Sets the world rotation directly, so any spin from earlier use is discarded.
				part.rect.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, part.initialRotation));
			}

			RectTransform rect = GetComponent<RectTransform>();
			rect.localPosition = minPos;

			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.SetTrigger("Trigger_None");
			}

			state = eReticuleState.eRS_Activating;
			// Clearing the flag drops any countdown left over from an earlier result or
			// deactivation.
			useSanityTimer = false;
			progress = 0.0f;
		}

		public void UpdateProgress(float inProgress, Color colour)
		{
			// Clamping keeps the Lerp in Update between its two end points.
			progress = Mathf.Clamp(inProgress, 0.0f, 1.0f);
			SetColour(colour);
		}

		void SetColour(Color colour)
		{
			foreach (ActiveReloadReticulePart part in parts)
			{
				Image image = part.rect.GetComponent<Image>();
				if (image != null)
				{
					image.color = colour;
				}
			}
		}

		/// <summary>
		/// Re-arms the countdown at a full 0.25 seconds on each call, replacing any countdown a
		/// result method started.
		/// </summary>
		public void RequestDeactivation()
		{
			state = eReticuleState.eRS_DeactivationPending;
			useSanityTimer = true;
			sanityTimer = sanityTimerDuration;
		}

		public void Strike(Color colour)
		{
			SetColour(colour);

			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.SetTrigger("Trigger_Strike");

				useSanityTimer = true;
				sanityTimer = sanityTimerDuration;
			}
		}

		public void Dodge(Color colour)
		{
			SetColour(colour);

			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.SetTrigger("Trigger_Dodge");

				useSanityTimer = true;
				sanityTimer = sanityTimerDuration;
			}
		}

		public void Miss(Color colour)
		{
			SetColour(colour);

			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.SetTrigger("Trigger_Miss");

				useSanityTimer = true;
				sanityTimer = sanityTimerDuration;
			}
		}

		/// <summary>
		/// Meant to be called from an animation event. It is ignored unless ProcessDeactivation has
		/// already moved the state to Deactivating.
		/// </summary>
		public void AnimEventDeactivate()
		{
			if (eReticuleState.eRS_Deactivating == state)
			{
				Disable();
			}
		}
	}
}
