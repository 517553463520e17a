/*
 * Starts a screen fade through the FadeOut singleton when triggered or when DoFade is called,
 * logging the GameObject's name. A coroutine picks a fade out, a fade in, a timed out-and-in fade
 * or a near-instant snap, then waits until FadeOut stops fading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip {
	public sealed class FadeTrigger : MonoBehaviour, ITriggerable {
		[SerializeField]
		private FadeOut.FadeoutBG fadeBackdrop;

		[SerializeField]
		private FadeStyle fadeStyle = FadeStyle.FadeOutAndIn;

		[SerializeField]
		private float fadeOutTime = 1.5f;

		[SerializeField]
		private float curtainDownTime = 0.5f;

		[SerializeField]
		private float fadeInTime = 1.5f;

		bool ITriggerable.OnTrigger() {
			return TriggerFade();
		}

		public void DoFade() {
			TriggerFade();
		}

		public bool TriggerFade() {
			string msg = string.Format("Fade '{0}' has been fired. ", transform.gameObject.name); ;
			Debug.Log(msg);
			// The wait runs as a coroutine on this component, so deactivating or destroying its
			// GameObject ends the wait.
			StartCoroutine(ProcessFade());
			return true;
		}

		private IEnumerator ProcessFade() {
			switch(fadeStyle) {
				case FadeStyle.FadeOut:
				Singleton<FadeOut>.Instance.TriggerFadeOut(fadeOutTime, fadeBackdrop);
				break;
				case FadeStyle.FadeIn:
				Singleton<FadeOut>.Instance.TriggerFadeIn(fadeInTime, fadeBackdrop);
				break;
				case FadeStyle.FadeOutAndIn:
				Singleton<FadeOut>.Instance.TriggerTimedFade(fadeOutTime, curtainDownTime, fadeInTime, fadeBackdrop);
				break;
				case FadeStyle.SnapToBlank:
				// SnapToBlank reuses the timed fade with 0.001-second fade out and fade in,
				// leaving only curtainDownTime between them.
				Singleton<FadeOut>.Instance.TriggerTimedFade(0.001f, curtainDownTime, 0.001f, fadeBackdrop);
				break;
				default:
				break;
			}

			while (Singleton<FadeOut>.Instance.IsFading()) {
				yield return null;
			}
		}
	}
}
