/*
 * Plays the branching-option rollover sound on this object whenever the pointer enters it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DialogueChoiceButtonRollonEvent : MonoBehaviour, IPointerEnterHandler
{
    private void Start()
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AkSoundEngine.PostEvent(AkEventId.PLAY_BRANCHING_OPTION_ROLLON, gameObject);
    }
}
