using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary> Component class: controls the Movie Screen </summary>
public sealed class MovieScreen : MonoBehaviour
{
}
