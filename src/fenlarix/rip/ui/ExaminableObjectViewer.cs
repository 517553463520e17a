/*
 * Initialise creates a 3D view that persists across scene loads and starts hidden. It places one
 * instance of the examinable prefab at the view's origin and initialises it. Show and Hide toggle
 * that view, so Initialise must come first, and each call makes another view.
 */
using UnityEngine;
namespace fenlarix.rip.ui
{
    public sealed class ExaminableObjectViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _3dObjectViewPrefab;
        [SerializeField]
        private GameObject _3dObjectPrefab;

        private GameObject _3dObjectViewGO;



        public void Initialise()
        {
            _3dObjectViewGO = GameObject.Instantiate(_3dObjectViewPrefab);
            DontDestroyOnLoad(_3dObjectViewGO);
            _3dObjectViewGO.SetActive(false);

            GameObject go = GameObject.Instantiate(_3dObjectPrefab);
            go.transform.parent = _3dObjectViewGO.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            IExaminableObject examinable = go.GetComponent<IExaminableObject>();
            examinable.Initialise();
        }
        public void Show()
        {
            _3dObjectViewGO.SetActive(true);
        }
        public void Hide()
        {
            _3dObjectViewGO.SetActive(false);
        }
    }
}
