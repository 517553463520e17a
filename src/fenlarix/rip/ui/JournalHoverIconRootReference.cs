/*
 * Exposes a Transform assigned in the Inspector through the read-only Reference property and has
 * no other behaviour.
 */
using UnityEngine;

namespace fenlarix.rip.ui
{
    public class JournalHoverIconRootReference : MonoBehaviour
    {
        //-----------------------------------------------
        // MEMBER VARIABLES
        //-----------------------------------------------
        [SerializeField]
		private UnityEngine.Transform _reference;

        public UnityEngine.Transform Reference
        {
            get { return _reference; }
        }

        void Start ()
		{
		}
	}
}
