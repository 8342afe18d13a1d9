/*
 * A full-screen image effect blends an overlay texture over the camera image using a room's
 * lighting settings, and pushes those settings into the bloom component on the same object.
 * `SetLighting` starts a coroutine that waits, then eases tint, mix and bloom values from the
 * previous lighting to the new one. `OnRenderImage` copies the current values into the material
 * and bloom each frame. `Flash` briefly adds to the shader multiplier and lets it decay linearly
 * back to zero.
 */
using Core;
using static Core.ConstantTypes.Lightings;
using Core.Utility;
using UnityEngine;
using Misc = Core.Utility.Misc;

/// <summary>
///     Image effect for the in game overlays.
/// </summary>
[ExecuteInEditMode]
public class Overlay : ImageEffectBase
{
    #region Variables - Private - Serialized

    /// <summary>
    /// The overlay texture.
    /// </summary>
    [SerializeField]
    private Texture _overlayTexture;

    #endregion
    #region Variables - Private

    /// <summary>
    /// Default coordinates cover the whole texture, from (0,0) to (1,1).
    /// </summary>
    private Vector2 texCoordStart = new Vector2(0.0f, 0.0f);
    private Vector2 texCoordEnd = new Vector2(1.0f, 1.0f);

    /// <summary>
    /// Length of a one-texel step in UV space; the `Texture` setter computes it and it is sent to
    /// the shader as `_Step`.
    /// </summary>
    private float blurStep;

    private bool isInControl = true;

    /// <summary>
    /// Base brightness multiplier; any active flash amount is added to it before it reaches the
    /// shader.
    /// </summary>
    private float _multiplier = 1.0f;

    /// <summary>
    /// Looked up lazily by `SetLighting` or `OnRenderImage`, whichever runs first.
    /// </summary>
    private BloomAndLensFlares bloomAndLensFlares;
    private float bloomIntensity;
    private float bloomThreshold;
    private int bloomBlurIterations;
    private float bloomBlurSpread;

    private float mix;

    private Color baseTint;
    private Color lightTint;

    /// <summary>
    /// Extra multiplier added during a flash; `ReduceFlash` lowers it back to 0.
    /// </summary>
    private float flashMix;

    /// <summary>
    /// The lighting reached by the last completed fade; it stays null until one finishes, so the
    /// first fade starts from black.
    /// </summary>
    private LightSettings previousLight;

    #endregion
    #region Properties - Public

    /// <summary>
    /// Gets or sets the overlay texture.
    /// </summary>
    /// <value>
    /// The texture.
    /// </value>
    public Texture Texture
    {
        get { return _overlayTexture; }
        set 
        { 
            _overlayTexture = value;
            // The value must not be null, because its width and height are read. A 256x128 texture
            // gives the step (1/256, 1/128), whose magnitude is about 0.0087.
            Vector2 step = new Vector2(1.0f / value.width, 1.0f / value.height);
            blurStep = step.magnitude;
        }
    }

    /// <summary>
    /// Gets or sets the texture coordinate start position.
    /// </summary>
    /// <value>
    /// The start of the the texture coordinate.
    /// </value>
    public Vector2 TexCoordStart
    {
        get { return texCoordStart; }
        set { texCoordStart = value; }
    }

    /// <summary>
    /// Gets or sets the texture coordinate end position.
    /// </summary>
    /// <value>
    /// The end of the texture coordinate.
    /// </value>
    public Vector2 TexCoordEnd
    {
        get { return texCoordEnd; }
        set { texCoordEnd = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is in control.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is in control; otherwise, <c>false</c>.
    /// </value>
    public bool IsInControl
    {
        get { return isInControl; }
        set { isInControl = value; }
    }

    public float Multiplier
    {
        get { return _multiplier; }
        set { _multiplier = value; }
    }

    #endregion
    #region Methods - Public

    /// <summary>
    /// Fades from the last completed lighting to the one at `lightingIndex`, so calls are expected
    /// after the component is on a live object.
    /// </summary>
    public void SetLighting(int lightingIndex)
    {
        LightSettings nextLight = Constants.Lightings.GetLighting(lightingIndex);

        if (bloomAndLensFlares == null)
        {
            bloomAndLensFlares = gameObject.GetComponent<BloomAndLensFlares>();
        }

        // Runs on the shared coroutine manager rather than on this component.
        Services.CoroutineManager.StartCoroutine(InterpolateLightings(previousLight, nextLight));
    }

    /// <summary>
    /// Renders our Image Effect
    /// </summary>
    /// <param name="source">The source texture.</param>
    /// <param name="destination">The destination texture.</param>
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // With no overlay texture set, no `Blit` happens and neither the material nor the bloom is
        // updated.
        if (Texture != null)
        {
            // The texture can come before the first SetLighting, which looks the bloom up too.
            if (bloomAndLensFlares == null)
            {
                bloomAndLensFlares = gameObject.GetComponent<BloomAndLensFlares>();
            }
            // bloom 
            bloomAndLensFlares.bloomIntensity = bloomIntensity;
            bloomAndLensFlares.bloomThreshhold = bloomThreshold;
            bloomAndLensFlares.bloomBlurIterations = bloomBlurIterations;
            bloomAndLensFlares.sepBlurSpread = bloomBlurSpread;

            // Set the texture
            material.SetTexture("_OverlayTex", Texture);

            // Set overlay blend mix
            material.SetFloat("_Mix", mix);

            // Set the texture coordinate start and end
            material.SetFloat("_StartX", TexCoordStart.x);
            material.SetFloat("_StartY", TexCoordStart.y);
            material.SetFloat("_EndX", TexCoordEnd.x);
            material.SetFloat("_EndY", TexCoordEnd.y);

            material.SetFloat("_ColorR", baseTint.r);
            material.SetFloat("_ColorG", baseTint.g);
            material.SetFloat("_ColorB", baseTint.b);

            material.SetFloat("_OverlayR", lightTint.r);
            material.SetFloat("_OverlayG", lightTint.g);
            material.SetFloat("_OverlayB", lightTint.b);

            material.SetFloat("_Step", blurStep);

            // Adding the two values lets a flash brighten the image without changing the base
            // `Multiplier`; for example 1.0 plus a flash of 0.5 sends 1.5.
            material.SetFloat("_Multiplier", _multiplier + flashMix);

            // Apply the effect
            Graphics.Blit(source, destination, material);
        }
    }

    #endregion

    /// <summary>
    /// Sets the flash amount at once; `ReduceFlash` then brings it down to 0 over `time` seconds.
    /// </summary>
    public void Flash(float intensity, float time = 0.1f)
    {
        flashMix = intensity;
        StartCoroutine(ReduceFlash(time));
    }

    /// <summary>
    /// Linear decay from the starting flash to zero. With intensity 2, time 0.1 and 0.025 s per
    /// frame it gives 1.5, 1.0, 0.5, then 0 when the counter reaches 0 and the loop ends.
    /// </summary>
    private System.Collections.IEnumerator ReduceFlash(float time)
    {
        float max = flashMix;
        float counter = time;

        while(counter > 0.0f)
        {
            counter -= Constants.Elapsed;

            // Once the counter passes zero the value is forced to exactly 0, so a large frame time
            // can't leave a negative flash.
            if(counter < 0.0f)
            {
                flashMix = 0f;
                break;
            }

            flashMix = max * (counter / time);

            yield return null;
        }
    }


    /// <summary>
    /// Animates every lighting field from `currentLight` to `nextLight` over `FadeLightTime` after
    /// a `FadeLightDelay` wait, then snaps to the exact target values.
    /// </summary>
    private System.Collections.IEnumerator InterpolateLightings(LightSettings currentLight, LightSettings nextLight)
    {
        yield return Core.Utility.Coroutines.WaitForTime(Constants.Lightings.FadeLightDelay);

        float counter = 0f;
        float time = Constants.Lightings.FadeLightTime;

        // The counter is increased before the comparison, so the first frame already uses a step
        // above 0 and the loop exits before the step reaches 1.
        while ((counter += Constants.Elapsed) < time)
        {
            float step = (counter / time);

            // With no earlier lighting, colours start from black and bloom values from 0, so the
            // first room fades in from dark.
            if(currentLight == null)
            {
                baseTint = Misc.SmoothStep(Color.black, nextLight.BaseTint, step);
                lightTint = Misc.SmoothStep(Color.black, nextLight.LightTint, step);
                mix = Misc.QuadraticBezierCurve(0.0f, 0.0f, nextLight.Mix, step);

                bloomIntensity = Misc.SmoothStep(0.0f, nextLight.Bloom.Intensity, step);
                bloomThreshold = Misc.SmoothStep(0.0f, nextLight.Bloom.Threshold, step);
                // The blur iteration count is eased as a float and cast to int, so it changes in
                // whole steps during the fade.
                bloomBlurIterations = (int)Misc.SmoothStep(0.0f, nextLight.Bloom.BlurIterations, step);
                bloomBlurSpread = Misc.SmoothStep(0.0f, nextLight.Bloom.Intensity, step);
            }
            else
            {
                baseTint = Misc.SmoothStep(currentLight.BaseTint, nextLight.BaseTint, step);
                lightTint = Misc.SmoothStep(currentLight.LightTint, nextLight.LightTint, step);
                // Mix follows `QuadraticBezierCurve` with a middle argument of 0 instead of using
                // `SmoothStep`.
                mix = Misc.QuadraticBezierCurve(currentLight.Mix, 0.0f, nextLight.Mix, step);

                bloomIntensity = Misc.SmoothStep(currentLight.Bloom.Intensity, nextLight.Bloom.Intensity, step);
                bloomThreshold = Misc.SmoothStep(currentLight.Bloom.Threshold, nextLight.Bloom.Threshold, step);
                bloomBlurIterations = (int)Misc.SmoothStep(currentLight.Bloom.BlurIterations, nextLight.Bloom.BlurIterations, step);
                bloomBlurSpread = Misc.SmoothStep(currentLight.Bloom.Intensity, nextLight.Bloom.Intensity, step);
            }
            
            yield return null;
        }

        // The loop stops just short of step 1, so the final values are set exactly here.
        baseTint = nextLight.BaseTint;
        lightTint = nextLight.LightTint;
        mix = nextLight.Mix;

        bloomIntensity = nextLight.Bloom.Intensity;
        bloomThreshold = nextLight.Bloom.Threshold;
        bloomBlurIterations = nextLight.Bloom.BlurIterations;
        bloomBlurSpread = nextLight.Bloom.Intensity;

        // Recorded only after the fade completes, so the next `SetLighting` starts from this
        // lighting.
        previousLight = nextLight;
    }
}
