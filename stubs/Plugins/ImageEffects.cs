// Stands in for Unity's Standard Assets image effects (Pro): ImageEffectBase, the base of the
// game's Overlay, and BloomAndLensFlares. Nothing is drawn; the effect is never disabled.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    private Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null) m_Material = new Material();
            return m_Material;
        }
    }
}

public class BloomAndLensFlares : MonoBehaviour
{
    public float bloomIntensity = 1.0f;
    public float bloomThreshhold = 0.5f;
    public int bloomBlurIterations = 2;
    public float sepBlurSpread = 1.5f;
}
