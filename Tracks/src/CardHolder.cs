/*
 * Holds the inspector-assigned array of CardItem assets and maps between array positions and
 * cards; CardInfoScreen uses it for its "n/total" counter.
 */
using UnityEngine;

public class CardHolder : MonoBehaviour
{
    [SerializeField]
    private CardItem[] _allCards;

    public int NumCards
    {
        get
        {
            return _allCards.Length;
        }
    }

    public CardItem GetCardForIndex(int index)
    {
        // An index out of range, negative included, returns null instead of throwing.
        if (index >= 0 && index < _allCards.Length)
        {
            return _allCards[index];
        }
        else
        {
            return null;
        }
    }

    public int GetIndexForCard(CardItem card)
    {
        // Linear search by reference; the first match wins, and -1 means the card is not in the
        // array.
        for (int i = 0; i < _allCards.Length; i++)
        {
            if (_allCards[i] == card)
            {
                return i;
            }
        }
        return -1;
    }
}
