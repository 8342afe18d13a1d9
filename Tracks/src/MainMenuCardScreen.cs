using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Browses the owned cards from the main menu on a CardInfoScreen, lowest index first, as the
/// pause menu's cards do; closing it calls the done callback.
/// </summary>
public class MainMenuCardScreen : MonoBehaviour
{
	public delegate void OnDoneFunc();

	[SerializeField]
	CardInfoScreen _cardScreen;
	[SerializeField]
	CardHolder _holder;

	public void Activate(List<int> ownedCards, OnDoneFunc onDone)
	{
		List<int> cards = new List<int>(ownedCards);
		cards.Sort();
		List<CardItem> cardList = new List<CardItem>();
		foreach(int index in cards)
		{
			cardList.Add(_holder.GetCardForIndex(index));
		}
		_cardScreen.Activate(_holder, cardList[0], cardList, () => onDone());
	}
}
