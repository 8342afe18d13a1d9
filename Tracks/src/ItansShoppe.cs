using System.Collections;
using Core;
using UnityEngine;
using World.Interfaces;

/// <summary>
/// Runs the shop mini-scene that the world enters through the shop door: its player, its keeper
/// and the raft trip, until the player walks out or flies off. The world's shop is made with new
/// and drives a copy of Services.ItansShoppePrefab, whose own fields hold the scene's parts.
/// </summary>
public class ItansShoppe : MonoBehaviour, IItansShoppe
{
	public enum EItemSelected
	{
		None,
		Fire,
		Portal,
		Ice,
		Raft
	}

	/// <summary>
	/// The coins each item costs, by EItemSelected, as ItanItan checks them.
	/// </summary>
	private static readonly int[] prices = { 0, 200, 300, 400, 0 };

	[SerializeField]
	private ItanPlayer _itanPlayer;
	[SerializeField]
	private ItanItan _itanItan;
	[SerializeField]
	private ItanFlyCutscene _flyCutscene;
	/// <summary>
	/// The yes/no prompt, shown while an item is selected.
	/// </summary>
	[SerializeField]
	private GameObject _acceptDecline;
	/// <summary>
	/// The parallax layers, back to front, moved by Constants.ItansShoppe's amounts.
	/// </summary>
	[SerializeField]
	private Transform[] _layers = new Transform[0];
	/// <summary>
	/// Where Fire, Portal, Ice and the raft stand, as ItanPlayer.PositionFraction; the player
	/// reaches an item within _reach of it.
	/// </summary>
	[SerializeField]
	private float[] _itemPositions = { 0.15f, 0.35f, 0.55f, 0.85f };
	[SerializeField]
	private float _reach = 0.1f;

	private ItansShoppe scene;
	private Vector3[] layerPositions;
	private bool leaving;
	private bool outroing;
	private int previousAxis;

	public EItemSelected SelectedItem { get; private set; }

	public bool CameFromTeleportRoom { get; set; }

	/// <summary>
	/// Where the world puts the player after the shop.
	/// </summary>
	public ETeleportDestinations TeleportDestination { get; private set; }

	/// <summary>
	/// True from Initialize to Cleanup.
	/// </summary>
	public bool IsInItan { get; private set; }

	public bool IsAnimating
	{
		get { return scene._itanPlayer.IsAnimating || outroing; }
	}

	private static Profile Profile
	{
		get { return Profile.ActiveProfile; }
	}

	/// <summary>
	/// Builds the scene and notes the shop as the current room, on the side it was entered from,
	/// so that a save made inside continues on the main path.
	/// </summary>
	public void Initialize()
	{
		IsInItan = true;
		leaving = false;
		SelectedItem = EItemSelected.None;
		TeleportDestination = ETeleportDestinations.Forest;
		Profile.CurrentRoom = new RoomVariable<Point>("ITAN", 0, CameFromTeleportRoom ? 1 : -1, 0, Point.Zero);

		scene = (ItansShoppe)Instantiate(Services.ItansShoppePrefab);
		scene._acceptDecline.SetActiveRecursively(false);
		scene._flyCutscene.Hide();
		layerPositions = new Vector3[scene._layers.Length];
		for (int i = 0; i < layerPositions.Length; i++)
			layerPositions[i] = scene._layers[i].localPosition;
		scene._itanPlayer.Initialize(this);
		scene._itanItan.Initialize(this);
	}

	public void Intro()
	{
		scene._itanPlayer.Intro();
		scene._itanPlayer.DropTools();
	}

	/// <summary>
	/// Returns true when the shop is to be left.
	/// </summary>
	public bool Tick()
	{
		scene._itanPlayer.Tick();
		scene._itanItan.Tick();
		for (int i = 0; i < layerPositions.Length; i++)
			scene._layers[i].localPosition = layerPositions[i] + new Vector3((0.5f - scene._itanPlayer.PositionFraction) * Constants.ItansShoppe.GetParalaxAmount(i), 0f, 0f);

		if (leaving || !scene._itanPlayer.PlayerControl && SelectedItem == EItemSelected.None)
			return leaving;
		if (SelectedItem == EItemSelected.None)
		{
			if (UnityEngine.Input.GetButtonDown("MenuAccept") && ItemInReach() != EItemSelected.None)
				Select(ItemInReach());
		}
		else if (UnityEngine.Input.GetButtonDown("MenuAccept"))
			Buy();
		else if (UnityEngine.Input.GetButtonDown("MenuBack"))
			Select(EItemSelected.None);
		else if (SelectedItem == EItemSelected.Raft)
		{
			// Left and right pick where the raft goes: the forest, the temple or the volcano.
			int axis = System.Math.Sign(UnityEngine.Input.GetAxisRaw("Horizontal"));
			if (axis != 0 && axis != previousAxis)
				TeleportDestination = (ETeleportDestinations)(((int)TeleportDestination + axis + 3) % 3);
			previousAxis = axis;
		}
		return leaving;
	}

	/// <summary>
	/// The item the player stands at, unless it is bought already.
	/// </summary>
	private EItemSelected ItemInReach()
	{
		for (int i = 0; i < scene._itemPositions.Length; i++)
		{
			EItemSelected item = (EItemSelected)(i + 1);
			if (Mathf.Abs(scene._itanPlayer.PositionFraction - scene._itemPositions[i]) <= scene._reach && !Bought(item).Value)
				return item;
		}
		return EItemSelected.None;
	}

	private static Profile.Progress Bought(EItemSelected item)
	{
		switch (item)
		{
			case EItemSelected.Fire:
				return Profile.FireSwordBought;
			case EItemSelected.Portal:
				return Profile.PortalWandBought;
			case EItemSelected.Ice:
				return Profile.IceWandBought;
		}
		return new Profile.Progress(false, 0f);
	}

	private void Select(EItemSelected item)
	{
		SelectedItem = item;
		scene._acceptDecline.SetActiveRecursively(item != EItemSelected.None);
		scene._itanItan.SelectItem(item);
		scene._itanPlayer.SelectItem(item);
	}

	/// <summary>
	/// A sale takes the price and gives the tool; the raft flies off. A refused sale only lets the
	/// keeper say why.
	/// </summary>
	private void Buy()
	{
		EItemSelected item = SelectedItem;
		if (!scene._itanItan.TryToBuySelectedItem())
		{
			Select(EItemSelected.None);
			return;
		}
		// Input waits until Receive gives control back, so the item is not bought twice.
		SelectedItem = EItemSelected.None;
		scene._acceptDecline.SetActiveRecursively(false);
		if (item == EItemSelected.Raft)
		{
			Exit(TeleportDestination);
			return;
		}
		Profile.Gold -= prices[(int)item];
		Services.HUD.GetCoins();
		Profile.Progress got = new Profile.Progress(true);
		switch (item)
		{
			case EItemSelected.Fire:
				Profile.FireSwordBought = Profile.FireSwordUnlocked = got;
				break;
			case EItemSelected.Portal:
				Profile.PortalWandBought = Profile.PortalWandUnlocked = got;
				break;
			case EItemSelected.Ice:
				Profile.IceWandBought = Profile.IceWandUnlocked = got;
				break;
		}
		Services.HUD.ShowTools();
		Services.CoroutineManager.StartCoroutine(Receive());
	}

	/// <summary>
	/// The player holds the item up, and gets control back after the shop's pause.
	/// </summary>
	private IEnumerator Receive()
	{
		yield return scene._itanPlayer.GotItem();
		yield return Core.Utility.Coroutines.WaitForTime(Constants.ItansShoppe.PauseTime);
		scene._itanPlayer.ForceIdle();
		Select(EItemSelected.None);
	}

	/// <summary>
	/// The flight for a destination in the world; the walk out for either edge.
	/// </summary>
	public void Outro()
	{
		outroing = true;
		Services.CoroutineManager.StartCoroutine(Outroing());
	}

	private IEnumerator Outroing()
	{
		if (TeleportDestination == ETeleportDestinations.Forest || TeleportDestination == ETeleportDestinations.Temple || TeleportDestination == ETeleportDestinations.Volcano)
		{
			scene._flyCutscene.DoCutscene(TeleportDestination);
			while (!scene._flyCutscene.Done)
				yield return null;
		}
		else
			yield return Core.Utility.Coroutines.WaitForTime(Constants.ItansShoppe.IntroOutroTime / 2f);
		outroing = false;
	}

	/// <summary>
	/// Removes the scene and gives back what the flight took: the HUD and pausing.
	/// </summary>
	public void Cleanup()
	{
		scene._itanPlayer.Cleanup();
		scene._itanItan.Cleanup();
		Destroy(scene.gameObject);
		Services.HUDCamera.gameObject.active = true;
		PauseMenuController.UnlockPausing("fly");
		IsInItan = false;
	}

	public void Exit(ETeleportDestinations destination)
	{
		TeleportDestination = destination;
		leaving = true;
	}
}
