/*
 * Turns mouse input over one page's mesh collider into page events. Once Initialise supplies a
 * camera, each frame casts a ray from the cursor and counts a hit only when the nearest collider
 * is this page's; a paused game counts as no hit. On a hit, a left-button press raises the click
 * callback with the page section, holding the button does nothing, and otherwise OnMouseEnter
 * fires; leaving raises OnMouseExit once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public sealed class PageCollider : UnityEngine.MonoBehaviour
    {
        Mesh _mesh;

        MeshCollider _meshCollider;

        private event PageCollisionEvent _onPageCollision;

        public event PageMouseEvent OnMouseEnter;
        public event PageMouseEvent OnMouseExit;

        private Camera _camara;

        Text _debugText;

        private bool _isMouseOver = false;

        private PageSection _pageSection = PageSection.Invalid;

        void Start()
        {
        }

        public void Initialise(PageCollisionEvent clickCallback, PageSection pageSection, UnityEngine.Camera camera)
        {
            // Callbacks accumulate with +=, so calling Initialise twice raises both on a click.
            _onPageCollision += clickCallback;
            _pageSection = pageSection;
            _camara = camera;
        }

        void Awake()
        {
            // Includes inactive children, so the collider is found even if its object starts
            // disabled.
            _meshCollider = GetComponentInChildren<MeshCollider>(true);
        }

        private void InitDebug()
        {
            GameObject debugTextGO = GameObject.Find("DebugText");

            if (debugTextGO == null)
            {
                return;
            }

            _debugText = debugTextGO.GetComponentInChildren<Text>(true);
        }

        // Update is called once per frame
        void Update()
        {
            if (_camara == null)
            {
                return;
            }

            if (!IsCollisionDetected())
            {
                if (_isMouseOver)
                {
                    _isMouseOver = false;
                    if (OnMouseExit != null)
                    {
                        OnMouseExit(_pageSection);
                    }
                }

                return;
            }

            // The press frame plays the select sound even without a callback and returns before
            // setting _isMouseOver.
            if (Input.GetMouseButtonDown(0))
            {
                AkSoundEngine.PostEvent(AkEventId.PLAY_JOURNAL_SELECT, gameObject);

                if (_onPageCollision == null)
                {
                    return;
                }
                _onPageCollision(_pageSection);

                return;
            }
            else if (Input.GetMouseButton(0))
            {
                return;
            }

            // There is no check of _isMouseOver here, so OnMouseEnter repeats every hovering frame
            // with the button up.
            if (OnMouseEnter != null)
            {
                OnMouseEnter(_pageSection);
            }

            _isMouseOver = true;
        }

        private bool IsCollisionDetected()
        {
            if (GameState.Paused)
            {
                return false;
            }

            Ray ray = _camara.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            // Physics.Raycast reports the nearest hit, so any collider in front of the page blocks
            // it.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider != _meshCollider)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
