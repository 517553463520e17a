// Stand-in for the Annosoft lipsync SDK's mouth rig (global namespace): MouthRiggerBlends, visemes and their blend shapes, as data.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Visemes_Count_t { eVisemes_17 }

/// <summary>The 17-viseme set's names; "x" is the closed, silent mouth.</summary>
public class Visemes17
{
    public string[] visNames = { "x", "aa", "ah", "eh", "ee", "ih", "oh", "oo", "uh", "b", "f", "l", "r", "th", "w", "z", "ch" };
}

/// <summary>One blend shape of the mesh (by name and index) and its weight (0-100).</summary>
[Serializable]
public class WeightedBlendShape
{
    public string blendName;
    public float weight;
    public int blendIndex;

    public WeightedBlendShape(string blendName, float weight, int blendIndex)
    {
        this.blendName = blendName; this.weight = weight; this.blendIndex = blendIndex;
    }
}

/// <summary>A viseme and the blend shapes that make it.</summary>
[Serializable]
public class VisemeBlendDefine
{
    public string visName;
    public WeightedBlendShape[] theBlends = new WeightedBlendShape[0];
}

/// <summary>Maps each viseme of the chosen set to blend shapes of a skinned mesh.</summary>
public class MouthRiggerBlends : MonoBehaviour
{
    public SkinnedMeshRenderer skinnedMesh;
    [SerializeField] Visemes_Count_t visemeConfig = Visemes_Count_t.eVisemes_17;
    [SerializeField] List<VisemeBlendDefine> visemes = new List<VisemeBlendDefine>();

    public Visemes_Count_t VisemeConfig { get => visemeConfig; set => visemeConfig = value; }

    /// <summary>The named viseme's definition (made, with no blends, the first time it is asked for).</summary>
    public VisemeBlendDefine GetViseme(string visName)
    {
        foreach (var v in visemes) if (v.visName == visName) return v;
        var made = new VisemeBlendDefine { visName = visName };
        visemes.Add(made);
        return made;
    }
}
