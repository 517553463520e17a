/*
 * A serializable holder for an objective's title, to-do text and completed text, editable in
 * Unity's Inspector.
 */
using System;
using UnityEngine;

namespace fenlarix.rip
{
    [Serializable]
    public sealed class ObjectiveUI
    {
        [SerializeField]
        public string title;

        [SerializeField]
        public string todoDescription;

        [SerializeField]
        public string completedDescription;

    }
}
