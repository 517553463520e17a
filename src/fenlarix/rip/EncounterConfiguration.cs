using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Has no behaviour of its own; both Unity callbacks are empty.
    /// </summary>
    public class EncounterConfiguration : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
