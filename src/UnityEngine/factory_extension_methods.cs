/*
 * Serializable settings classes, each paired with an Init extension method that copies its
 * settings onto a component and returns that component so the call can be chained. Most Init
 * methods are plain field copies. The NavMeshObstacle one applies centre and size only for box
 * shapes. The AkGameObj one creates the position-offset holder when it is missing. The
 * MouthRiggerBlends one picks a skinned mesh, then maps each viseme to a blend shape by its name
 * suffix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.AI;

namespace UnityEngine {
    [Serializable]
    public sealed class AnimatorInitData {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    [Serializable]
    public sealed class CapsuleInitData {
        /// <summary>
        /// Defaults give an upright capsule of height 1.85 centred at 0.95, so its base sits 0.025
        /// above the origin (0.95 − 1.85/2).
        /// </summary>
        public Vector3 center = new Vector3(0, 0.95f, 0);
        public float radius = 0.5f;
        public float height = 1.85f;
        public bool isTrigger = true;
    }

    [Serializable]
    public sealed class MeshColliderInitData {
        public bool isTrigger = false;
        public bool convex = true;
    }

    [Serializable]
    public sealed class NavMeshAgentInitData {
        public float stoppingDistance = 0.5f;
    }

    [Serializable]
    public sealed class NavMeshObstacleInitData {
        public NavMeshObstacleShape shape;
        public bool carving = true;
        /// <summary>
        /// Centre and size default to zero and are applied only when shape is Box.
        /// </summary>
        public Vector3 center = default(Vector3);
        public Vector3 size = default(Vector3);
    }

    [Serializable]
    public sealed class RigidbodyInitData {
        /// <summary>
        /// By default the body keeps a fixed height and can rotate only about Y.
        /// </summary>
        public RigidbodyConstraints constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }

    public static class FactoryExtensionMethods {
        public static Animator Init(this Animator self, AnimatorInitData data) {
            self.runtimeAnimatorController = data.runtimeAnimatorController;
            return self;
        }

        public static CapsuleCollider Init(this CapsuleCollider self, CapsuleInitData data) {
            self.center = data.center;
            self.radius = data.radius;
            self.height = data.height;
            self.isTrigger = data.isTrigger;
            return self;
        }

        public static MeshCollider Init(this MeshCollider self, MeshColliderInitData data) {
            self.convex = data.convex;
            self.isTrigger = data.isTrigger;
            return self;
        }

        public static NavMeshAgent Init(this NavMeshAgent self, NavMeshAgentInitData data) {
            self.stoppingDistance = data.stoppingDistance;
            return self;
        }

        public static NavMeshObstacle Init(this NavMeshObstacle self, NavMeshObstacleInitData data) {
            self.carving = data.carving;
            self.shape = data.shape;
            // For other shapes, the obstacle's existing centre and size are left unchanged.
            if (data.shape == NavMeshObstacleShape.Box) {
                self.center = data.center;
                self.size = data.size;
            }
            return self;
        }

        public static Rigidbody Init(this Rigidbody self, RigidbodyInitData data) {
            self.constraints = data.constraints;
            return self;
        }
    }
}

[Serializable]
public sealed class AkGameObjInitData {
    /// <summary>
    /// Copied by Init into the AkGameObj's position-offset data.
    /// </summary>
    public Vector3 positionOffset = new Vector3(0, 1.7f, 0);
    public bool isEnvironmentAware = true;
}
[Serializable]
public sealed class MouthRiggerBlendsInitData {
    public SkinnedMeshRenderer skinnedMesh;
    public Visemes_Count_t visemeSet = Visemes_Count_t.eVisemes_17;
}
public static class FactoryExtensionMethods {
    public static AkGameObj Init(this AkGameObj self, AkGameObjInitData data) {
        // The offset holder may be absent, so one is created before the offset is written.
        if (self.m_positionOffsetData == null) {
            self.m_positionOffsetData = new AkGameObjPositionOffsetData(true);
        }
        self.m_positionOffsetData.positionOffset = data.positionOffset;
        self.isEnvironmentAware = data.isEnvironmentAware;
        return self;
    }

    public static MouthRiggerBlends Init(this MouthRiggerBlends self, MouthRiggerBlendsInitData data) {
        // A mesh given in data replaces the current one. Without it, the existing mesh stays, and
        // Configure searches the children only if that mesh is also unset.
        if (data.skinnedMesh) {
            self.skinnedMesh = data.skinnedMesh;
        }
        Configure(self);
        return self;
    }

    public static void Configure(this MouthRiggerBlends mouthRiggerBlends) {
        // Always selects the 17-viseme set, matching the Visemes17 names looped over below.
        mouthRiggerBlends.VisemeConfig = Visemes_Count_t.eVisemes_17;

        if (!mouthRiggerBlends.skinnedMesh) {
            // Takes the first child renderer, inactive ones included, whose shared mesh has at
            // least one blend shape.
            var smrList = mouthRiggerBlends.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var smr in smrList) {
                if (!smr || !smr.sharedMesh || smr.sharedMesh.blendShapeCount <= 0) {
                    continue;
                }
                mouthRiggerBlends.skinnedMesh = smr;
                break;
            }
        }

        // With no usable renderer, no mappings are built and nothing is logged.
        if (!mouthRiggerBlends.skinnedMesh) {
            return;
        }

        var visemes = new Visemes17();
        foreach (var visName in visemes.visNames) {
            mouthRiggerBlends.DefaultBlendMapping(visName);
        }

        Debug.Log("Configured Mouth Rigger Blends on '" + mouthRiggerBlends.name + "'", mouthRiggerBlends);
    }

    public static void DefaultBlendMapping(this MouthRiggerBlends mouthRiggerBlends, string visName) {
        // The viseme named x gets no blend, and its existing blend array is kept.
        if (visName == "x") {
            return; // no blends
        }
        var viseme = mouthRiggerBlends.GetViseme(visName);
        int bscount = mouthRiggerBlends.skinnedMesh.sharedMesh.blendShapeCount;
        var weightedBlendsList = new List<WeightedBlendShape>(bscount);
        // Culture used by the case-insensitive suffix test below.
        var comparer = new System.Globalization.CultureInfo("en-US");
        // Builds the suffix "_" + visName. For example, for "aa", blend shapes named "Mouth_AA" or
        // "mouth_aa" both match.
        var predicateBuilder = new StringBuilder("_", visName.Length + 2);
        predicateBuilder.Append(visName);
        var predicate = predicateBuilder.ToString();
        bool didFindBlend = false;
        for (int i = 0; i < bscount; ++i) {
            var bsName = mouthRiggerBlends.skinnedMesh.sharedMesh.GetBlendShapeName(i);
            // Only the first matching blend shape is used, at full weight 100, with its index.
            if (bsName.EndsWith(predicate, true, comparer)) {
                weightedBlendsList.Add(new WeightedBlendShape(bsName, 100.0f, i));
                didFindBlend = true;
                break;
            }
        }
        // If none matches, an error is logged and the viseme gets an empty blend array, replacing
        // any earlier mapping.
        if (!didFindBlend) {
            Debug.LogError("Failed to find blendshape with a name ending in '" + predicate + "'!", mouthRiggerBlends);
        }
        viseme.theBlends = weightedBlendsList.ToArray();
    }
}
