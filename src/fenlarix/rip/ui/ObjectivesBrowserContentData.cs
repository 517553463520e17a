/*
 * Serializable holder for the description text that ObjectivesBrowserContent shows.
 */
using System;

namespace fenlarix.rip.ui
{
    [Serializable]
    public sealed class ObjectivesBrowserContentData : IBrowserContentData
    {
        private string description;

        public string Description
        {
            get => description;
            set => description = value;
        }
    }
}
