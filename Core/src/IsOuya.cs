/*
 * Awake copies two inspector flags into static fields, so any code can read WellIsIt without a
 * reference to the instance. In the editor, WellIsIt reports the editor flag instead. Both flags
 * read false until an instance wakes.
 */
using UnityEngine;

[AddComponentMenu("Core/IsOuya")]
public class IsOuya : MonoBehaviour { 

    [SerializeField]
    private bool isOuya;
    [SerializeField]
    private bool isOuyaAndDemoInEditor;
    private static bool wasOuya;
    private static bool wasOuyaAndDemoInEditor;

    public static bool WellIsIt {
        get {
            if (Application.isEditor) {
                return wasOuyaAndDemoInEditor;
            }
            return wasOuya;
        }
        // Writes only wasOuya; Awake sets the editor flag directly.
        private set {
            IsOuya.wasOuya = value;
        }
    }

    public static bool BoughtFullgame { get; set; }

    void Awake() {
        WellIsIt = isOuya;
        IsOuya.wasOuyaAndDemoInEditor = isOuyaAndDemoInEditor;
    }
}
