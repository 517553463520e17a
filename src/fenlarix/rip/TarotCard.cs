/*
 * Holds a tarot card's type and swaps the face material on the first renderer found among its
 * children.
 */
using fenlarix.rip.ui;


using UnityEngine;

namespace fenlarix.rip
{
    public class TarotCard : MonoBehaviour
    {
        Material faceMaterial;
        eTarotCard card;

        public Material FaceMaterial { get { return faceMaterial; } }
        public eTarotCard Face { get { return card; } }

        void Start()
        {
            Renderer renderer = GetComponentInChildren<Renderer>();
            if ((bool)renderer)
            {
                // renderer.materials hands back per-renderer instances, so FaceMaterial refers to
                // this card's own copy.
                faceMaterial = renderer.materials[0];
            }
        }

        void Update()
        {
        }

        public void Configure(eTarotCard type, Material faceMat)
        {
            card = type;
            Renderer renderer = GetComponentInChildren<Renderer>();
            if ((bool)renderer)
            {
                // materials returns a copy of the array, so slot 0 is replaced in the copy and the
                // whole array is assigned back.
                Material[] materials = renderer.materials;
                materials[0] = faceMat;
                renderer.materials = materials;
            }
        }
    }
}
