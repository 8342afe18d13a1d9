/*
 * Shows one card's picture and fetched texts on a popup screen, and lets the player page through a
 * supplied card list with the horizontal axis. Activate stores the list, the holder and a
 * completion callback, turns the screen on and draws the given card through ActivateCard. Update
 * then steps through the list with wrap-around, and any of four buttons closes the screen through
 * Deactivate, which hides it and fires the callback. Activate must run first, because ActivateCard
 * reads cardHolder and Update pages from currentCard.
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Utility;
using Core.Collision;
public class CardInfoScreen : MonoBehaviour
{
    #region Serialize fields

    [SerializeField]
    private PackedSprite _cardScreen;

    [SerializeField]
    PackedSprite _cardPic;

    [SerializeField]
    TextMesh _cardText;

    [SerializeField]
    TextMesh _cardTitle;
    
    [SerializeField]
    TextMesh _cardPower;

    [SerializeField]
    TextMesh _cardType;

    [SerializeField]
    TextMesh _cardLove;

    [SerializeField]
    TextMesh _cardHate;

    [SerializeField]
    TextMesh _cardNum;

    [SerializeField]
    GameObject _arrowsRoot;

    [SerializeField]
    TextFetcher _textFetcher;

    #endregion

    /// <summary>
    /// Cards the arrows page through; when null, Update does no paging.
    /// </summary>
    private List<CardItem> allCards;
    private CardItem currentCard;
    private CardHolder cardHolder;
    /// <summary>
    /// Last integer horizontal input, so holding the stick pages once rather than every frame.
    /// </summary>
    private int oldV;


    /// <summary>
    /// With fetch true, str is a TextFetcher key such as the ones CardItem builds; with fetch
    /// false, str is shown as given.
    /// </summary>
    private static void SetText(TextFetcher fetcher, TextMesh text, string str, bool fetch = true)
    {
        if (fetch)
        {
            text.text = fetcher.Fetch(str);
        }
        else
        {
            text.text = str;
        }
        text.font.material.color = Color.black;
    }



    public bool Active
    {
        get
        {
            return gameObject.active;
        }
    }

    public delegate void OnDoneFunc();
    /// <summary>
    /// Callback passed to Activate; Deactivate clears it, so it fires at most once per activation.
    /// </summary>
    private OnDoneFunc onDone = null;

    public void Activate(CardHolder holder, CardItem forCard, List<CardItem> allCards = null, OnDoneFunc onDone = null)
    {
        this.allCards = allCards;
        this.onDone = onDone;
        this.cardHolder = holder;
        Misc.SetActiveRecursively(gameObject, true);
        _cardScreen.PlayAnim(0);
        if(_arrowsRoot != null)
        {
            // The paging arrows are shown only when there are at least two cards to step between.
            Misc.SetActiveRecursively(_arrowsRoot, allCards != null && allCards.Count > 1);
        }
        ActivateCard(forCard);
    }

    private void ActivateCard(CardItem forCard)
    {
        _cardPic.PlayAnim(forCard.CardPic);
        SetText(_textFetcher, _cardTitle, forCard.CardName);
        SetText(_textFetcher, _cardText, forCard.CardDesc);
        SetText(_textFetcher, _cardPower, forCard.CardPower);
        SetText(_textFetcher, _cardType, forCard.CardType);
        SetText(_textFetcher, _cardLove, forCard.CardLove);
        SetText(_textFetcher, _cardHate, forCard.CardHate);
        // The counter uses the card's position in the holder, not in allCards: index 4 of 12 shows
        // 5/12, and a card missing from the holder gets -1 and shows 0/12.
        int ind = cardHolder.GetIndexForCard(forCard);
        SetText(_textFetcher, _cardNum, (ind + 1).ToString() + "/" + cardHolder.NumCards, false);
        currentCard = forCard;
    }

    public void Deactivate()
    {
        Misc.SetActiveRecursively(gameObject, false);

        // The callback is copied and cleared before it runs, so a callback that calls Activate
        // again keeps the new callback it sets.
        OnDoneFunc func = onDone;
        onDone = null;
        if (func != null)
        {
            func();
        }
    }


    /// <summary>
    /// Finds current by reference and returns the card dir steps away. With wrap, a step below 0
    /// goes to the last card and a step past the end goes to the first, so with 3 cards, index 0
    /// and dir -1 give index 2. Returns null if current is not in the list, or if wrap is false and
    /// the step leaves the range.
    /// </summary>
    private static CardItem GetNextCard(CardItem current, List<CardItem> allCards, int dir, bool wrap = true)
    {
        for (int i = 0; i < allCards.Count; i++)
        {
            if (allCards[i] == current)
            {
                int nextIndex = i + dir;
                if (nextIndex < 0 || nextIndex >= allCards.Count)
                {
                    if (!wrap)
                    {
                        return null;
                    }

                    if (nextIndex < 0)
                    {
                        nextIndex = allCards.Count - 1;
                    }
                    else
                    {
                        nextIndex = 0;
                    }
                }

                return allCards[nextIndex];
            }
        }
        return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (allCards != null)
        {
            // Scaling by 1.1 before truncating lets a near-full press still count: 0.95 becomes
            // 1.045 and then 1, while 0.5 becomes 0.55 and then 0.
            int v = (int)(UnityEngine.Input.GetAxisRaw("Horizontal") * 1.1f);
            if (v != oldV)
            {
                oldV = v;
                if (v < 0)
                {
                    CardItem card = GetNextCard(currentCard, allCards, -1, true);
                    if (card != null)
                    {
                        ActivateCard(card);
                    }
                }
                else if (v > 0)
                {
                    CardItem card = GetNextCard(currentCard, allCards, 1, true);
                    if (card != null)
                    {
                        ActivateCard(card);
                    }
                }
            }
        }

        // Any of these four buttons closes the screen, whether or not a list was given.
        if (UnityEngine.Input.GetButtonDown("MenuAccept") || UnityEngine.Input.GetButtonDown("MenuBack") || UnityEngine.Input.GetButtonDown("Attack") || UnityEngine.Input.GetButtonDown("IceWand"))
        {
            Deactivate();
        }
    }
}
