/*
 * Deactivates its own GameObject and all children at Awake and on every enable, unless
 * IsOuya.WellIsIt is true.
 */
using UnityEngine;

class DeactivateOnNonOuya : MonoBehaviour
{
    void Awake()
    {
        if (!IsOuya.WellIsIt)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
    void OnEnable()
    {
        if (!IsOuya.WellIsIt)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
}
