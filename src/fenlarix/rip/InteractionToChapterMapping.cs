using System;

namespace fenlarix.rip
{
    /// <summary>
    /// Maps an interaction to the chapter and time of day a save is restored to when that
    /// interaction has save data.
    /// </summary>
    [Serializable]
    public sealed class InteractionToChapterMapping
    {
        public InteractionSO interactionSO;
        public ChapterTimeOfDay chapterTimeOfDay;

        /// <summary>
        /// The interaction's guid, or null when no interaction is set.
        /// </summary>
        public string GuidAsString
        {
            get { return interactionSO ? interactionSO.GuidAsString : null; }
        }
    }
}
