/*
 * Asset describing one tarot card: its face texture, its type (World unless set) and whether it is
 * drawn reversed, all read-only at runtime.
 */
using UnityEngine;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "TarotCardData", menuName = "Scriptable Objects/Mini Games/Tarot Card Data", order = 2)]
    public sealed class TarotCardDataSO : ScriptableObject
    {
        [SerializeField]
        Texture cardFaceTexture;

        [SerializeField]
        bool reversed = false;

        [SerializeField]
        eTarotCard cardType = eTarotCard.TarotCard_World;

        public Texture CardFaceTexture { get { return cardFaceTexture; } }
        public eTarotCard Type { get { return cardType; } }
        public bool CardReversed { get { return reversed; } }
    }
}
