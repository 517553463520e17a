/*
 * Serializable pairing of one chapter asset with the interaction that ChapterSelector starts for
 * it, with get/set properties over both serialized fields.
 */
using System;
using UnityEngine;

namespace fenlarix.rip
{
	[Serializable]
	public sealed class ChapterSelectorData : IData<ChapterSelectorData>
	{
		[SerializeField]
		private ChapterDataSO chapter = default;

		[SerializeField]
		private InteractionSO interaction = default;

		public ChapterDataSO Chapter { get { return chapter; } set { chapter = value; } }
		public InteractionSO Interaction { get { return interaction; } set { interaction = value; } }
	}
}
