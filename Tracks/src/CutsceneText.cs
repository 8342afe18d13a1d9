#region

using Core;
using UnityEngine;
using Random = UnityEngine.Random;
using Coroutines;
using System.Collections;
using Core.Utility;

#endregion

public class CutsceneText : MonoBehaviour {
    /// <summary>
    /// With a positive delay the text is set later on the Cutscene coroutine layer. Otherwise it is
    /// set at once on the first TextMesh found in the children.
    /// </summary>
    public void SetText(string text, float delay = 0f) {
        if (delay > 0f) {
            Services.CoroutineManager.StartCoroutine(SettingText(text, delay), layer: CoroutineLayer.Cutscene);
            return;
        }
        GetComponentInChildren<TextMesh>().text = text;
    }

    IEnumerator SettingText(string text, float delay) {
        yield return Core.Utility.Coroutines.WaitForTime(delay);

        GetComponentInChildren<TextMesh>().text = text;
    }
}
