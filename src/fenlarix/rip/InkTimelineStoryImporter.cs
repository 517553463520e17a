/*
 * Declares an empty MonoBehaviour that also runs in edit mode because of ExecuteInEditMode.
 */
using Ink.Runtime;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace fenlarix.rip {
    [ExecuteInEditMode]
    public sealed class InkTimelineStoryImporter : MonoBehaviour
    {
    }
        }
