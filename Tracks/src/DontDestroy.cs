/*
 * Keeps the GameObject it is attached to alive across scene loads.
 */
using UnityEngine;

class DontDestroy : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
