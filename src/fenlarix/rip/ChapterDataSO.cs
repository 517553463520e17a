/*
 * Asset describing one chapter: its name, starting scene, inventory journal, core journal
 * interactions, scene list, objectives and interaction prefabs. Most of these are exposed through
 * read-only properties for the chapter loaders.
 */
using fenlarix.rip.ui;
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	[CreateAssetMenu(fileName = "ChapterData", menuName = "Scriptable Objects/UI/Chapter Data", order = 1)]
	public sealed class ChapterDataSO : ScriptableObject
	{
		[SerializeField]
		private string _chapterName = default;

		[LabelOverride("[DEPRECATED]Base Level Name")]
		[SerializeField]
		private string _baseLevelName = default;

		[SerializeField]
		private SceneDataSO _baseLevel = default;

		[SerializeField]
		private JournalConfigurationSO baseInventoryJournal;

		[SerializeField]
		private InteractionCollectionSO coreJournalInteractions = default;

		[SerializeField]
		private SceneDataSO[] _sceneList = default;

		[SerializeField]
		private ObjectiveSO[] objectives = default;

		[SerializeField]
		private GameObject[] interactionPrefabs = default;

		/// <summary>
		/// These properties return the serialized arrays and assets themselves, so a caller that
		/// modifies an array element changes the asset's data.
		/// </summary>
		public SceneDataSO BaseLevel { get { return _baseLevel; } }

		public SceneDataSO[] SceneList { get { return _sceneList; } }

		public ObjectiveSO[] Objectives { get { return objectives; } }

		public GameObject[] InteractionPrefabs { get { return interactionPrefabs; } }

		public JournalConfigurationSO BaseInventoryJournal { get { return baseInventoryJournal; } }
		/// <summary>
		/// Yields null rather than an empty collection when no interaction collection asset is
		/// assigned, so callers must handle null in that case.
		/// </summary>
		public ICollection<InteractionSO> CoreJournalInteractions { get { return coreJournalInteractions?.Items; } }
	}
}
