/*
 * Holds an ordered array of GalleryItem assets and maps between array positions and items,
 * returning null or -1 on a miss. SetPics replaces the whole array.
 */
using UnityEngine;

public class GalleryHolder : MonoBehaviour
{
    [SerializeField]
    GalleryItem[] _allPictures;
    
    public int NumPictures
    {
        get { return _allPictures.Length; }
    }

    public GalleryItem GetPictureForIndex(int index)
    {
        // Out-of-range indices, negative ones included, yield null instead of throwing.
        if (index >= 0 && index < _allPictures.Length)
        {
            return _allPictures[index];
        }

        return null;
    }

    public int GetIndexForPicture(GalleryItem picture)
    {
        // Linear search by reference that returns the first match.
        for (int i = 0; i < _allPictures.Length; ++i)
        {
            if (_allPictures[i] == picture)
            {
                return i;
            }
        }
        return -1;
    }

    public void SetPics(GalleryItem[] pics)
    {
        _allPictures = pics;
    }
}
