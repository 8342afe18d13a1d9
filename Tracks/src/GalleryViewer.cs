/*
 * Shows a GalleryItem's texture on a MeshRenderer and scales the renderer to the picture's aspect
 * ratio; the texture is loaded from Resources under "Gallery/". ShowPicture swaps in a
 * per-instance material and texture. Cleanup unloads the texture, destroys that material and
 * restores the shared material saved in Awake.
 */
using UnityEngine;

public class GalleryViewer : MonoBehaviour
{
    [SerializeField]
    MeshRenderer _renderer;

    Material savedMat;
    Material mat;
    Texture2D currentTex;

    void Awake()
    {
        // Saved before any access to .material, because reading _renderer.material later replaces
        // the shared material with an instance.
        savedMat = _renderer.sharedMaterial;
    }

    void OnDestroy()
    {
        Cleanup();
    }

    public void Cleanup()
    {
        if (currentTex != null)
        {
            Resources.UnloadAsset(currentTex);
            currentTex = null;
        }

        if (mat != null)
        {
            Destroy(mat);
            mat = null;
        }

        if (_renderer != null)
        {
            _renderer.sharedMaterial = savedMat;
        }
    }

    public void ShowPicture(GalleryItem item)
    {
        // The previous picture is unloaded first, so at most one gallery texture is held at a
        // time.
        if (currentTex != null)
        {
            Resources.UnloadAsset(currentTex);
            currentTex = null;
        }

        string image = "Gallery/" + item.GalleryPic;
        currentTex = Resources.Load(image, typeof(Texture2D)) as Texture2D;
        if (currentTex == null)
        {
            Debug.LogError("Gallery pic not found: " + image + ", for gallery item " + item.name);
            // When a picture is missing, the renderer goes back to its original material.
            Cleanup();
            return;
        }

        if (mat == null)
        {
            mat = _renderer.material;
        }
        mat.mainTexture = currentTex;

        Transform t = _renderer.transform;
        Vector3 scale = t.localScale;
        // The longer side gets scale 1: an 800x400 texture gives x 1.0 and y 0.5, and a square
        // texture takes the else branch with both set to 1.
        if (currentTex.width > currentTex.height)
        {
            scale.x = 1.0f;
            scale.y = (float)currentTex.height / (float)currentTex.width;
        }
        else
        {
            scale.x = (float)currentTex.width / (float)currentTex.height;
            scale.y = 1.0f;
        }
        t.localScale = scale;
    }
}
