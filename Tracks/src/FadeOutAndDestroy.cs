/*
 * Waits waitTime seconds of fixed-step time, then takes an AudioSource: the serialized one, or
 * else the one on the object found by objectName. It fades that source's volume linearly from its
 * current value to zero over fadeOutTime seconds, then destroys the source's GameObject, and this
 * one too when destroySelf is set. FixedUpdate drives the work through a three-value state field,
 * which Start resets. If no source is found, a warning is logged and nothing is faded or
 * destroyed.
 */
using UnityEngine;

class FadeOutAndDestroy : MonoBehaviour
{
    [SerializeField]
    AudioSource _audioSource;
    [SerializeField]
    string objectName = string.Empty;
    [SerializeField]
    float waitTime;
    [SerializeField]
    float fadeOutTime = 1.0f;

    [SerializeField]
    bool destroySelf = false;


    /// <summary>
    /// Seconds spent in the current state. It is reset to zero when waiting ends, so the fade
    /// measures its own time from zero.
    /// </summary>
    private float counter;
    /// <summary>
    /// 0 = waiting, 1 = fading, 2 = idle after no source was found or the fade ended.
    /// </summary>
    private int state;

    private AudioSource audioSource;
    private float startVolume;
    
    void Start()
    {
        counter = 0f;
        state = 0;
    }

    void FixedUpdate()
    {
        switch (state)
        {
            case 0:
                counter += Time.fixedDeltaTime;
                // The comparison is strict, yet with waitTime 0 the wait still ends on the first
                // fixed step, because counter is already positive by then.
                if (counter > waitTime)
                {
                    state = 1;
                    counter = 0f;
                    audioSource = _audioSource == null ? null : _audioSource;
                    // The name lookup runs only when no source was assigned in the inspector.
                    if (audioSource == null && !string.IsNullOrEmpty(objectName))
                    {
                        GameObject go = GameObject.Find(objectName);
                        if (go != null)
                        {
                            audioSource = go.GetComponent<AudioSource>();
                        }
                    }
                    if (audioSource == null)
                    {
                        Debug.LogWarning("FadeOutAndDestroy - Could not find audio source.");
                        state = 2;
                    }
                    else
                    {
                        // Captured once, so each fade step scales from the volume at fade start
                        // and not from the already lowered value.
                        startVolume = audioSource.volume;
                    }
                }
                break;
            case 1:
                counter += Time.fixedDeltaTime;
                if (counter >= fadeOutTime)
                {
                    // State 2 ends the work, so the destroyed source is not read again.
                    state = 2;
                    Destroy(audioSource.gameObject);
                    if (destroySelf)
                    {
                        Destroy(gameObject);
                    }
                }
                else
                {
                    float lambda = counter / fadeOutTime;
                    // Linear ramp: startVolume 0.8, fadeOutTime 1 and counter 0.25 give 0.8 - 0.2
                    // = 0.6.
                    audioSource.volume = startVolume - startVolume * lambda;
                }
                break;
        }
    }
}
