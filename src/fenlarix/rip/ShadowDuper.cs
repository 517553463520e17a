/*
 * Gives a Spine character a shadow copy. On Start, unless a copy already exists, it adds a child
 * object named and tagged SpineShadow on the NPCCharacter layer, lowered, tilted and flattened,
 * and gives it a SkeletonAnimation using the source's skeleton data. It then tells the shadow
 * refresher that the character list changed.
 */
using UnityEngine;
using Spine.Unity;

namespace fenlarix.rip
{
    [DisallowMultipleComponent]
    public sealed class ShadowDuper : MonoBehaviour
    {
        private static readonly string dupeTag = "SpineShadow", shadowLayer = "NPCCharacter";
        private GameObject dupe;

        private void Start()
        {
            if (!dupe)
            {
                dupe = Duplicate(gameObject);
                Singleton<CharacterListShadowRefresher>.Instance.OnCharacterListUpdate();
            }
        }

        private static GameObject Duplicate(GameObject source)
        {
            if (!source) { return null; }

            GameObject dupe = new GameObject(dupeTag);
            dupe.transform.SetParent(source.transform);
            // Child transform values: 0.02 below the parent, tilted 30 degrees about X, and height
            // scaled to 0.6.
            dupe.transform.localPosition = new Vector3(0f, -0.02f, 0f);
            dupe.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
            dupe.transform.localScale = new Vector3(1f, 0.6f, 1f);
            dupe.layer = LayerMask.NameToLayer(shadowLayer);
            dupe.tag = dupeTag;

            SkeletonAnimation spine = source.GetComponent<SkeletonAnimation>();
            if (spine)
            {
                spine = SkeletonAnimation.AddToGameObject(dupe, spine.SkeletonDataAsset);
            }

            return dupe;
        }
    }
}
