/*
 * When IsOuya.WellIsIt is true, disables every listed Behaviour, both at Awake and again each time
 * this object is enabled.
 */
using UnityEngine;

class DeactivateBehaviorOnOuya : MonoBehaviour
{
    [SerializeField]
    Behaviour[] behaviors;

    void Awake()
    {
        if (IsOuya.WellIsIt)
        {
            foreach(Behaviour behavior in behaviors)
            {
                behavior.enabled = false;
            }
        }
    }
    void OnEnable()
    {
        if (IsOuya.WellIsIt)
        {
            foreach (Behaviour behavior in behaviors)
            {
                behavior.enabled = false;
            }
        }
    }
}
