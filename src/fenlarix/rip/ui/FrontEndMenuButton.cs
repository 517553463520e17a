/*
 * Extends the UI Button as a front-end menu entry that swaps between selected and unselected label
 * objects on hover and posts Wwise sound events on hover and press. Hover and press use a
 * hand-off: if something subscribes to the matching started event, that event is raised and the
 * subscriber must then call the Complete method; with no subscriber, the Complete method runs at
 * once. MenuButtonAnimation is such a subscriber, and press completion raises
 * onButtonPressComplete, where MainMenu hooks its actions. Enable and disable changes are
 * announced through onButtonEnabled and onButtonDisabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class FrontEndMenuButton : Button, IButton
    {
        [SerializeField] private Text selectedText;
        [SerializeField] private Text unselectedText;
        [SerializeField] private Text disabledText;

        private Button button;

        public string SelectedTextString
        {
            get => SelectedText.text;
            set => SelectedText.text = value;
        }

        public string UnselectedTextString
        {
            get => UnselectedText.text;
            set => UnselectedText.text = value;
        }

        public string DisabledTextString
        {
            get => DisabledText.text;
            set => DisabledText.text = value;
        }
        
        protected override void Awake()
        {
            base.Awake();
            // GetComponentInChildren checks this GameObject before its children, so this lookup
            // can find this component itself.
            button = GetComponentInChildren<Button>(true);
        }

        protected override void Start()
        {
            base.Start();

            // Reports the state again at Start, after OnEnable, so listeners that subscribed in
            // between also receive it; enabled is the component flag, not interactable.
            if (button.enabled)
            {
                onButtonEnabled?.Invoke(this);
            }
            else
            {
                onButtonDisabled?.Invoke(this);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            onButtonEnabled?.Invoke(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            onButtonDisabled?.Invoke(this);
        }

        public Button Button => button;

        public Text SelectedText { get => selectedText; set => selectedText = value; }

        public Text UnselectedText { get => unselectedText; set => unselectedText = value; }

        public Text DisabledText { get => disabledText; set => disabledText = value; }

        public event OnPointerEnterStarted onPointerEnterStarted;
        public event OnPointerExitStarted onPointerExitStarted;

        public event OnButtonEnabled onButtonEnabled;
        public event OnButtonDisabled onButtonDisabled;
        
        public event OnButtonPressStarted onButtonPressStarted;
        public event OnButtonPressComplete onButtonPressComplete;

        /// <summary>
        /// The base Selectable handler is not called, so the built-in highlight transition does not
        /// run here.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            SelectedText.gameObject.SetActive(true);
            UnselectedText.gameObject.SetActive(false);
            AkSoundEngine.PostEvent(AkEventId.PLAY_MENU_ROLLON, gameObject);
            if (onPointerEnterStarted != null)
            {
                onPointerEnterStarted(this);
            }
            else
            {
                OnPointerEnterComplete();
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            SelectedText.gameObject.SetActive(false);
            UnselectedText.gameObject.SetActive(true);
            if (onPointerExitStarted != null)
            {
                onPointerExitStarted(this);
            }
            else
            {
                OnPointerExitComplete();
            }
        }
        public void OnPointerEnterComplete() { }
        public void OnPointerExitComplete() { }


        public void OnButtonPressStarted()
        {
            AkSoundEngine.PostEvent(AkEventId.PLAY_MENU_SELECT, gameObject);
            if (onButtonPressStarted != null)
            {
                onButtonPressStarted(this);
            }
            else
            {
                OnButtonPressComplete();
            }
        }

        /// <summary>
        /// Also reached directly when no animation listens; this is where the press becomes an
        /// action for MainMenu's handlers.
        /// </summary>
        public void OnButtonPressComplete()
        {
            if (onButtonPressComplete != null)
            {
                onButtonPressComplete(this);
            }
        }

        public void OnSelected()
        {

        }

        public void OnDeselected()
        {
            // Only label visibility is reset; the disabled label is not touched.
            SelectedText.gameObject.SetActive(false);
            UnselectedText.gameObject.SetActive(true);
        }
    }
}
