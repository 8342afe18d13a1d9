using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Browses the owned cards from the main menu.
/// </summary>
public class MainMenuCardScreen : MonoBehaviour
{
	public delegate void OnDoneFunc();

	public void Activate(List<int> ownedCards, OnDoneFunc onDone)
	{
		throw new System.NotImplementedException();
	}
}
