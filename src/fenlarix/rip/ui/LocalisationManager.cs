/*
 * On Start, switches I2 Localization's current language to the serialized one only when
 * HasLanguage finds it; otherwise nothing changes.
 */
using I2.Loc;
using UnityEngine;

namespace fenlarix.rip.ui
{
    public sealed class LocalisationManager : MonoBehaviour
    {
        [SerializeField] string _language;

        void Start()
        {
            if( LocalizationManager.HasLanguage(_language, true, true, true))
                LocalizationManager.CurrentLanguage = _language;
        }
    } // class LocalisationManager : MonoBehaviour
} // namespace fenlarix.rip.ui
