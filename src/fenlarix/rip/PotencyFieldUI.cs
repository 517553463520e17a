/*
 * Shows a potency icon and label on child RawImage and Text components. UseIcon picks from
 * potencyIcons by index and ignores any index past the end, and the setters do nothing when no
 * such child is found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip
{
    public class PotencyFieldUI : MonoBehaviour
    {
        public List<Texture> potencyIcons;

        public void UseIcon(int index)
        {
            if (index < potencyIcons.Count) { SetImage(potencyIcons[index]); }
        }

        public void SetImage(Texture image)
        {
            // The true argument also searches inactive children, so the image can be set before
            // its object is shown.
            RawImage ri = transform.GetComponentInChildren<RawImage>(true);
            if (ri)
            {
                ri.texture = image;
            }
        }

        public void SetText(string text)
        {
            Text txt = transform.GetComponentInChildren<Text>(true);
            if (txt)
            {
                txt.text = text;
            }
        }
    }
}
