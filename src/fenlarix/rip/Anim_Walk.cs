/*
 * Each frame it copies the Horizontal and Vertical input axes into the Animator's turn and walk
 * floats. Each press of X flips a sit flag, which is sent as the sit bool. It needs an Animator on
 * the same GameObject.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class Anim_Walk : MonoBehaviour
    {
        Animator animator;
        float horizontal; 
        float vertical;
        bool sit = false;
    
        void Start() => animator = GetComponent<Animator>();
    
        void Update() 
        {
            horizontal = Input.GetAxis("Horizontal"); 
            vertical = Input.GetAxis("Vertical"); 
        
            if (Input.GetKeyDown(KeyCode.X))
            {
                sit = !sit;
                Debug.Log("AnimWalk: Key 'X' pressed. Sit toggled.");
            }
        
            animator.SetFloat("walk", vertical); 
            animator.SetFloat("turn", horizontal);
            animator.SetBool("sit", sit); 
        }
    }
}
