using System;

namespace fenlarix.rip
{
    /// <summary>
    /// A chapter with the time-of-day stack it starts with. A struct, so a failed List.Find gives a
    /// value whose chapter is null.
    /// </summary>
    [Serializable]
    public struct ChapterTimeOfDay
    {
        public ChapterDataSO chapter;
        public TimeOfDaySO[] timeOfDayStack;
    }
}
