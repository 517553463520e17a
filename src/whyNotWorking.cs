/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class whyNotWorking : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
