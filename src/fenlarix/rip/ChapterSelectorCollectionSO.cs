/*
 * Asset holding the list of chapter-to-interaction pairs that ChapterSelector reads.
 * ChapterSelectorData and Items are two properties over the same backing list, so assigning either
 * one replaces the list for both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class ChapterSelectorCollectionSO : ScriptableObject, ICollectionSO<ChapterSelectorCollectionSO, ChapterSelectorData>
	{
		[SerializeField]
		private List<ChapterSelectorData> chapterSelectorData = new List<ChapterSelectorData>();

		public List<ChapterSelectorData> ChapterSelectorData { get { return chapterSelectorData; } set { chapterSelectorData = value; } } 

		public List<ChapterSelectorData> Items { get{ return chapterSelectorData; } set{ chapterSelectorData = value; } }
	}
}
