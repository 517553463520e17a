/*
 * Drives a sibling Light's range and intensity with a random flicker every frame. Update sends
 * each enabled property through CalcLight, which keeps a sliding window of stability samples per
 * property and returns their mean. New samples come from GetVal, in the distribution picked in the
 * inspector. Normal and Flare samples go through BoxMuller, whose cached second value and toggle
 * are shared by both properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class Ambiance : MonoBehaviour {
    private enum Distribution {
        Even,
        Normal,
        Flare
    }
    private enum Method {
        Intensity,
        Range,
        Both
    }

    [SerializeField]
    Method method = Method.Both;
    [SerializeField]
    Distribution distribution = Distribution.Flare;

    [SerializeField, Range(1, 100)]
    int stability = 30;

    [SerializeField]
    float maxRange = 5f;
    [SerializeField]
    float minRange = 3f;
    [SerializeField, Range(0, 8)]
    float minIntensity = 0.9f;
    [SerializeField, Range(0, 8)]
    float maxIntensity = 1.1f;

    [Range(0, 10), SerializeField]
    float flareRange= 1.2f, flareIntensity = 2f;
    [SerializeField, Range(0, 1)]
    float flareChance = 0.1f;
    float z0, z1;
    bool generate;

    List<float> range, intensity;

    /// <summary>
    /// Seeds each window with stability copies of the span. With the defaults, the range window
    /// holds thirty 2s and the intensity window thirty 0.2s until random samples replace them one
    /// per frame.
    /// </summary>
    void Awake() {//initialize lists to standard windows (only for review the intensity and range diff).
        this.range = new List<float>(stability);
        for (int i = 0; i < stability; i++) this.range.Add(maxRange - minRange);
        this.intensity = new List<float>(stability);
        for (int i = 0; i < stability; i++) this.intensity.Add(maxIntensity - minIntensity);
    }

    void Update() {
        Light _light = GetComponent<Light>();

        if(_light) {
            // Method.Intensity skips range and Method.Range skips intensity, so Both drives each.
            if (method != Method.Intensity)  _light.range=CalcLight(range, maxRange, minRange, flareRange);
            if (method != Method.Range) _light.intensity=CalcLight(intensity, maxIntensity, minIntensity, flareIntensity);
        }
    }

    /// <summary>
    /// The mean is taken over the window as it stood before this call. The window is then padded or
    /// trimmed to stability, its oldest entry dropped and one new sample appended, so each frame
    /// shifts it by one. Example: thirty 2s sum to 60, and 60 / 30 returns 2.
    /// </summary>
    float CalcLight(List<float> smoothing, float max, float min, float flare) {
        float smooth = 0;
        foreach (float value in smoothing) {//gets values
            smooth += value;
        }

        for (int i = smoothing.Count; i < stability; i++) {//add new values (only when application has just started)
            smoothing.Add(GetVal(max, min, flare));
        }

        if (smoothing.Count > stability) {//defines quantity
            smoothing.RemoveRange(0, smoothing.Count - stability);
        }

        smoothing.RemoveAt(0); //removes old value
        smoothing.Add(GetVal(max, min, flare)); //add new value
        return smooth / (smoothing.Count); //divide values by stability "size"
    }

    float GetVal(float max, float min, float flare) {
        switch (distribution) {
            default:
            case Distribution.Even:
                return (UnityEngine.Random.value * (max - min)) + min;
            case Distribution.Normal: //normal distribution
                // Normal centres on the midpoint with half the span as spread. Flare uses the full
                // span and, with chance flareChance, multiplies the sample by the flare factor.
                // With the range defaults that gives mean 4 and spread 2, and a flared sample is
                // scaled by 1.2.
                return BoxMuller((max + min) / 2, (max - min) / 2);     
            case Distribution.Flare: //normal distribution
                float value = BoxMuller((max + min) / 2, max - min);
                if (UnityEngine.Random.value < flareChance) value *= flare;
                return value;
        }
    }

    float BoxMuller(float mean, float standardDeviation) {
        float epsilon = float.Epsilon; //just in case
        float tau = 2.0f * Mathf.PI;
        // Odd calls draw a fresh pair and return the first value. Even calls return the cached
        // second value, scaled by the current caller's mean and spread.
        generate = !generate;
        if (!generate) return z1 * standardDeviation + mean; //return second value already generated

        float u1, u2;
        // Redraws while u1 is at or below float.Epsilon, so the logarithm of u1 stays finite.
        do {
            u1 = UnityEngine.Random.value;
            u2 = UnityEngine.Random.value;
        } while (u1 <= epsilon);

        z0 = Mathf.Sqrt(-2.0f * Mathf.Log10(u1)) * Mathf.Cos(tau * u2); //generate values
        z1 = Mathf.Sqrt(-2.0f * Mathf.Log10(u1)) * Mathf.Sin(tau * u2);
        return z0 * standardDeviation + mean;
    }
}
