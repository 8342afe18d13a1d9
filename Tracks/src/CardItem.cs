/*
 * A card asset whose texts are not stored; each one is a lookup key built from the asset name plus
 * a fixed suffix, and only the picture name is serialized.
 */
using UnityEngine;

public class CardItem : ScriptableObject
{
    [SerializeField]
    private string _cardPic;


    public string CardName
    {
        get
        {
            // Example: an asset named fire gives the key firename; CardInfoScreen passes these
            // keys to TextFetcher.Fetch.
            return name + "name";
        }
    }


    public string CardPic
    {
        get
        {
            return _cardPic;
        }
    }

    public string CardDesc
    {
        get
        {
            return name + "desc";
        }
    }

    public string CardPower
    {
        get
        {
            return name + "powr";
        }
    }

    public string CardType
    {
        get
        {
            return name + "type";
        }
    }

    public string CardLove
    {
        get
        {
            return name + "love";
        }
    }

    public string CardHate
    {
        get
        {
            return name + "hate";
        }
    }


}
