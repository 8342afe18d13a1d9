using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// A chest holding its prize (a ChestPrize value). The chest of the castle boss's room, while he
/// stands, registers itself as his chest, hidden until he throws it in and then activates it.
/// </summary>
public class Chest : TileObject, IChest
{
	private bool isOpen;

	public override ObjectType Type { get { return ObjectType.Chest; } }
	public int Contents { get; set; }

	/// <summary>
	/// The card of a card prize, counted from ChestPrize.CardStart.
	/// </summary>
	public int CardIndex { get { return Contents - (int)ChestPrize.CardStart; } }

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		isOpen = Profile.ActiveProfile.IsChestOpen(owningRoom);
		base.CreateVisuals(tilePosition, owningRoom);
		if (HoldForCastleBoss(owningRoom))
		{
			MechaItan.Chest = this;
		}
	}

	protected override void Play(SpriteAnimation sprite)
	{
		sprite.Play(isOpen ? "Open" : "Closed");
	}

	protected override void Collided(RectCollider self, RectCollider other)
	{
		if (other.Tag is MeleeWeapon && !isOpen)
		{
			Open();
		}
	}

	/// <summary>
	/// Opens the chest for good (Profile.OpenChestInCurrentRoom) and hands out its prize: gold for
	/// coins, the item itself and its InfoScreen for the others.
	/// </summary>
	private void Open()
	{
		isOpen = true;
		Sprite.Play("Open");
		Profile profile = Profile.ActiveProfile;
		profile.OpenChestInCurrentRoom();
		switch ((ChestPrize)Contents)
		{
			case ChestPrize.OneHundred:
			case ChestPrize.TwoHundred:
				profile.Gold += Contents * 100;
				Services.HUD.GetCoins();
				// The gold flies out as coins, each landing as the counter (one gold every two frames
				// after its delay) has counted up its worth.
				for (int i = 0; i < Contents * 100 / Coin.CoinWorth; i++)
					new GameObject("Coin").AddComponent<Coin>().Initialize(transform.position, Services.HUD.CoinUpdateDelay + (i + 1) * Coin.CoinWorth / 30f);
				Services.Player.HasOpenedMoneyChestRecently = true;
				break;
			case ChestPrize.Artifact:
				profile.GotArtifact = new Profile.Progress(true);
				break;
			case ChestPrize.HeartPiece:
				ShowItem(InfoScreen.Screen.Paper);
				break;
			case ChestPrize.Map:
				profile.NumMaps++;
				ShowItem(InfoScreen.Screen.Map);
				break;
			case ChestPrize.Fire:
				profile.FireSwordUnlocked = new Profile.Progress(true);
				ShowItem(InfoScreen.Screen.FireSword);
				break;
			case ChestPrize.Portal:
				profile.PortalWandUnlocked = new Profile.Progress(true);
				ShowItem(InfoScreen.Screen.PortalWand);
				break;
			case ChestPrize.Ice:
				profile.IceWandUnlocked = new Profile.Progress(true);
				ShowItem(InfoScreen.Screen.IceWand);
				break;
			default:
				if (Contents >= (int)ChestPrize.CardStart && Contents <= (int)ChestPrize.CardEnd)
				{
					GlobalProfile.Instance.UnlockCard(CardIndex);
					ShowItem(InfoScreen.Screen.Card);
				}
				break;
		}
	}

	/// <summary>
	/// The player holds the item up while the game stands in chest mode, until the InfoScreen ends
	/// the pose.
	/// </summary>
	private void ShowItem(InfoScreen.Screen screen)
	{
		Services.Player.Animator.State = PlayerAnimation.GainItem;
		Pauser.Chest();
		Services.WorldCamera.InfoScreen.Begin(screen, this);
		Services.CoroutineManager.StartCoroutine(WaitForItemShown(), null, CoroutineLayer.Player);
	}

	private IEnumerator WaitForItemShown()
	{
		while (Services.Player.Animator.State == PlayerAnimation.GainItem)
		{
			yield return null;
		}
		Pauser.Game();
	}
}
