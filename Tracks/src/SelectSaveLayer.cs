/*
 * Save-slot layer: after the usual layer setup, it fast-checks save slots 1 to 3 and updates one
 * displayer per slot. Each displayer's children are switched on or off by name to match the slot's
 * items, hearts and existence, and its Time child shows the play time. SaveFileCheck carries that
 * summary.
 */
using UnityEngine;
using Core;
using System.Collections.Generic;

public class SelectSaveLayer : MainMenuLayer
{
	[SerializeField]
	GameObject[] saveFileDisplayers;



	public class SaveFileCheck
	{
		public bool isLoaded = false;
		
		public bool Exists;
		public bool Fire;
		public bool Portal;
		public bool Ice;

		public int NumHearts;

		public float Time;

		public List<int> ownedCards = new List<int>();
		public bool HasGallery;
		
		public override string ToString()
		{
			return string.Format("isLoaded:{0}  Exists:{1}  Fire:{2}  Portal:{3}  Ice:{4}  NumHearts:{5}  Time:{6}", 
			                     isLoaded, Exists, Fire, Portal, Ice, 
			                     NumHearts, Time);
		}
	}


	SaveFileCheck[] saveFileCheck = new SaveFileCheck[3];

	public override void Begin(MainMenuController controller)
	{
		base.Begin(controller);
		CheckSaves();
	}

	public void CheckSaves()
	{
		saveFileCheck = new SaveFileCheck[3];


		ProfileManager profileManager = GameObject.Find("Profile Manager").GetComponent<ProfileManager>();
		for(int i = 0; i < 3; i++)
		{
			// Display index i shows profile number i + 1, so displayers 0 to 2 show slots 1 to 3;
			// saveFileDisplayers needs three entries.
			profileManager.ProFileInterface.FastCheck(new Profile(i + 1, profileManager.GlobalProfile), out saveFileCheck[i]);

			for(int c = 0; c < saveFileDisplayers[i].transform.childCount; c++)
			{
				Transform child = saveFileDisplayers[i].transform.GetChild(c);
				// Children are matched by name; any other child is left as it is.
				switch(child.gameObject.name)
				{
				case "Fire":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].Fire);
					break;
				case "Portal":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].Portal);
					break;
				case "Ice":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].Ice);
					break;
				case "Heart1":
					// Hearts fill in order: with NumHearts 2, Heart1 and Heart2 show, and Heart3
					// and Heart4 hide.
					child.gameObject.SetActiveRecursively(saveFileCheck[i].NumHearts >= 1);
					break;
				case "Heart2":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].NumHearts >= 2);
					break;
				case "Heart3":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].NumHearts >= 3);
					break;
				case "Heart4":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].NumHearts >= 4);
					break;
				case "Ittle":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].Exists);
					break;
				case "Time":
					child.gameObject.SetActiveRecursively(saveFileCheck[i].Exists);
					
					var ts = System.TimeSpan.FromSeconds(saveFileCheck[i].Time);
					// Under a day, this shows padded hours, minutes and seconds, with 3725 seconds
					// giving 01:02:05; from a day up, seconds are dropped and nothing is padded,
					// with 90061 seconds giving 1d:1:1.
					if(ts.Days > 0)
					{
						child.GetComponent<TextMesh>().text = string.Format("{0}d:{1}:{2}", ts.Days, ts.Hours, ts.Minutes);
					}
					else
					{
						child.GetComponent<TextMesh>().text = string.Format("{0}:{1}:{2}", ts.Hours.ToString("00"), ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
					}
					break;
				}
			}
			
		}

	}
}
