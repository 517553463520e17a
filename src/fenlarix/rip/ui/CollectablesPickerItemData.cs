/*
 * Holds the inspector-tuned thresholds and ease types that a collectables picker item reads to map
 * scroll progress onto its scale animation. Each duration is computed from its window's end minus
 * its start on the first read and cached after that.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace fenlarix.rip.ui
{
  [Serializable]
  public sealed class CollectablesPickerItemData : MonoBehaviour, IPickerItemData
  {
    [SerializeField, Range(0.0f, 1.0f)]
    public float fadeInAlpha;
    [SerializeField, Range(0.0f, 1.0f)]
    public float animInStartPercentage;
    [SerializeField, Range(0.0f, 1.0f)]
    public float animInEndPercentage;
    [SerializeField, Range(0.0f, 1.0f)]
    public float fadeOutAlpha;
    [SerializeField, Range(0.0f, 1.0f)]
    public float animOutStartPercentage;
    [SerializeField, Range(0.0f, 1.0f)]
    public float animOutEndPercentage;

    public Ease animOutEaseType;
    public Ease animInEaseType;

    /// <summary>
    /// -1 marks a duration that has not been computed yet. The first read caches end minus start,
    /// e.g. 0.8 - 0.6 = 0.2, so later edits to the percentages are not picked up.
    /// </summary>
    private float fAnimOutDuration = -1f;
    private float fAnimInDuration = -1f;

    public float AnimOutDuration
    {
      get {
        if(fAnimOutDuration == -1f)
        {
          fAnimOutDuration = animOutEndPercentage - animOutStartPercentage;
        }
        return fAnimOutDuration;
      }
    }

    public float AnimInDuration
    {
      get {
        if(fAnimInDuration == -1f)
        {
          fAnimInDuration = animInEndPercentage - animInStartPercentage;
        }
        return fAnimInDuration;
      }
    }
  }
}
