/*
 * Shows one description in a Text element. Null data hides and empties the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class ObjectivesBrowserContent : MonoBehaviour, IBrowserContent
    {
        [SerializeField]
        private Text description;
        
        public void SetContent(IBrowserContentData contentData)
        {
            if(null == contentData)
            {
                ClearContent();
                return;
            }
            // Any content data of another type throws InvalidCastException here.
            ObjectivesBrowserContentData objectivesData = (ObjectivesBrowserContentData)contentData;
            
            description.text = objectivesData.Description;
            description.enabled = true;
        }

        public void ClearContent()
        {
            description.enabled = false;
            description.text = string.Empty;
        }
    }
}
