/*
 * Does the reverse of DeactivateOnNonOuya: deactivates its GameObject tree at Awake and on every
 * enable when IsOuya.WellIsIt is true.
 */
using UnityEngine;

class DeactivateOnOuya : MonoBehaviour
{
    void Awake()
    {
        if (IsOuya.WellIsIt)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
    void OnEnable()
    {
        if (IsOuya.WellIsIt)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
}
