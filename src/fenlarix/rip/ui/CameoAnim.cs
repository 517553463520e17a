/*
 * Swaps the cameo sprite with a two-stage rotation. Animate rotates the cameo out and, on
 * completion, OnAnimationOut swaps in the new sprite, applies outScale and rotates to
 * backRotation. OnAnimationComplete then restores the start rotation and scale and re-enables the
 * button. Separately, pointer enter plays a sound and fades a sheen image in then out, and pointer
 * exit cuts a still-running sheen short. Both pointer handlers share tweenSequence.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
	public sealed class CameoAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public delegate void OnCameoClick();
		/// <summary>
		/// Raised inside Animate for each actual sprite change, before the rotation starts, not on
		/// a button press itself.
		/// </summary>
		public event OnCameoClick OnCameoClickCallback;

		[SerializeField] private Image sheenImage;
		[SerializeField] private Ease easeIn;
		[SerializeField] private Ease easeOut;
		[SerializeField] private Vector3 startRotation;
		[SerializeField] private Vector3 outRotation;
		[SerializeField] private Vector3 backRotation;
		[SerializeField] private Vector3 startScale;
		[SerializeField] private Vector3 outScale;
		[SerializeField] private float duration;
		[SerializeField] private float sheenInDuration;
		[SerializeField] private float sheenOutDuration;
		[SerializeField] private Image cameoImage;
		[SerializeField] private Button button;
		[SerializeField] private RectTransform rectTransform;

		private TweenCallback onAnimOut;
		private TweenCallback onAnimComplete;
		private Tweener sheenTweener;
		private Sprite newSprite;
		private Color sheenVisibleColour;
		private Color sheenInvisibleColour;

		private Sequence tweenSequence;

		/// <summary>
		/// False before the first hover and once the sheen sequence is no longer playing.
		/// </summary>
		private bool IsTweenSequencePlaying => null != tweenSequence && tweenSequence.IsPlaying();

		private void Awake()
		{
			// The sheen's RGB is read once, and opaque and transparent variants are made from it
			// so the fades change only alpha; the sheen starts hidden.
			sheenInvisibleColour = sheenVisibleColour = sheenImage.color;
			sheenVisibleColour.a = 1;
			sheenInvisibleColour.a = 0;
			sheenImage.color = sheenInvisibleColour;

			// The callbacks are cached once so every rotation tween reuses the same delegates.
			onAnimOut += OnAnimationOut;
			onAnimComplete += OnAnimationComplete;
		}

		public void Animate(Sprite newSprite)
		{
			// Passing the sprite already shown does nothing: no event, no rotation, and the button
			// stays as it was.
			if (newSprite == cameoImage.sprite)
			{
				return;
			}

			this.newSprite = newSprite;

			if (button)
			{
				// The button stays disabled until OnAnimationComplete, so it cannot be pressed
				// again mid-swap.
				button.interactable = false;
			}

			this.OnCameoClickCallback?.Invoke();

			// This rotation tween is not stored in tweenSequence, so the pointer handlers never
			// kill it.
			rectTransform.DORotate(outRotation, duration)
				.SetEase(easeIn)
				.OnComplete(onAnimOut);
		}

		public void OnAnimationStart()
		{
		}

		public void OnAnimationOut()
		{
			// The sprite changes at the turned-away point, between the two rotations.
			cameoImage.sprite = newSprite;

			rectTransform.localScale = outScale;
			rectTransform.DORotate(backRotation, duration)
				.SetEase(easeOut)
				.OnComplete(onAnimComplete);
		}

		public void OnAnimationComplete()
		{
			if (button)
			{
				button.interactable = true;
			}
			// Rotation and scale are reset to the start values after the second tween, so the next
			// swap begins from the same pose.
			rectTransform.eulerAngles = startRotation;
			rectTransform.localScale = startScale;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// A sheen already in progress is killed so two sequences never drive the sheen colour
			// at once.
			if (IsTweenSequencePlaying)
			{
				tweenSequence.Kill();
			}

			// The roll-on sound is posted on every pointer enter, even when a sheen is
			// interrupted.
			AkSoundEngine.PostEvent(AkEventId.PLAY_CAMEO_ROLLON, gameObject);

			tweenSequence = DOTween.Sequence();
			tweenSequence
				.Append(sheenImage.DOColor(sheenVisibleColour, sheenInDuration))
				.Append(sheenImage.DOColor(sheenInvisibleColour, sheenOutDuration))
				.SetUpdate(true); // needs to run while the game is paused
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// Only a running sheen is replaced, by a fade to transparent from its current colour;
			// a finished sheen has already ended transparent.
			if (IsTweenSequencePlaying)
			{
				tweenSequence.Kill();
				tweenSequence = DOTween.Sequence();
				tweenSequence.Append(sheenImage.DOColor(sheenInvisibleColour, sheenOutDuration));
			}
		}
	}
}
