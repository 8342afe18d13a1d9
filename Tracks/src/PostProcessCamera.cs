/*
 * Fades a post-processing overlay by moving its Multiplier between 0 and 1 over a given time.
 * FadeIn and FadeOut both start the shared Fade routine on the service coroutine manager, which
 * steps it once per frame.
 */
using Coroutines;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PostProcessCamera : MonoBehaviour
{
    [SerializeField]
    private Overlay _overlayShader;
    public Overlay Overlay { get { return _overlayShader; } }

    public void FadeOut(float time)
    {
        Services.CoroutineManager.StartCoroutine(Fade(time, false));
    }

    public void FadeIn(float time)
    {
        Services.CoroutineManager.StartCoroutine(Fade(time, true));
    }

    public System.Collections.IEnumerator Fade(float time, bool fadeIn)
    {
        if (fadeIn)
        {
            float counter = 0.0f;
            // The counter advances before the test, so the first frame already shows a nonzero
            // value; with time 0.5 and Elapsed 0.1 it writes about 0.2, 0.4, 0.6 and 0.8.
            while ((counter += Core.Constants.Elapsed) < time)
            {
                Overlay.Multiplier = counter / time;
                yield return null;
            }

            // Sets the exact end value, because the last value inside the loop stays below 1; a
            // time of zero or less skips the loop and lands here directly.
            Overlay.Multiplier = 1.0f;
            yield return null;
        }
        else
        {
            float counter = time;
            while ((counter -= Core.Constants.Elapsed) > 0.0f)
            {
                Overlay.Multiplier = counter / time;
                yield return null;
            }

            Overlay.Multiplier = 0.0f;
            yield return null;
        }
    }
}
