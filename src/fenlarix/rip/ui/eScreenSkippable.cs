/*
 * Serializable rule for when a screen may be skipped, with Never as the zero default.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.ui
{
    [System.Serializable]
    public enum eScreenSkippable
    {
        Never = 0,
        OnSaveGameExists = 1,
    }
}
