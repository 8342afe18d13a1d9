/*
 * Asset naming a gallery picture; its description key is the asset name plus "desc".
 */
using UnityEngine;

public class GalleryItem : ScriptableObject
{
    [SerializeField]
    string _galleryPic;
    
    public string GalleryPic
    {
        get { return _galleryPic; }
    }

    public string GalleryDesc
    {
        get { return name + "desc"; }
    }
}
