using UnityEngine;

namespace fenlarix.rip.ui
{
    /// <summary>
    /// Holds a chapter asset; loading currently does nothing.
    /// </summary>
    public class DebugChapterLoader : MonoBehaviour
    {
        [SerializeField] ChapterDataSO chapterDataSo;
        // Start is called before the first frame update
        void Start()
        {
        }

        public void LoadChapterData()
        {
        }
    }
}
