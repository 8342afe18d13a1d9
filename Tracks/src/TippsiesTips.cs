/*
 * Shows a context hint screen with a text chosen from game progress while the game is held in a
 * Tippsie pause state. The component registers with the world on the first Update in which
 * Services.World exists, so that it receives room and zone transition callbacks. Begin locks the
 * pause menu under the id "tippsie", hides HUD parts, binds the Tippsie input to SkipInput and
 * fills the text from the key GetTip returns; a Pressed action calls End, which undoes each of
 * these steps. GetTip asks about a boss in the scene first, then walks an ordered chain of zone
 * and profile checks where the first match wins. Any transition closes an open screen and sets
 * IsLocked until that transition ends.
 */
using UnityEngine;

using World.Interfaces;
using Input;

public class TippsiesTips : MonoBehaviour, IWorldObject
{
	[SerializeField] PackedSprite _screen;
	[SerializeField] PackedSprite _tippsie;
	[SerializeField] PackedSprite _title;

	[SerializeField] TextMesh _textMesh;

#region IWorldObject
	public bool Visible
	{
		get
		{
			// True only when all four parts are active; the setter switches all four together.
			return _title.gameObject.active && _screen.gameObject.active && _tippsie.gameObject.active &&
				   _textMesh.gameObject.active;
		}
		set
		{
			_title.gameObject.active = _screen.gameObject.active = _tippsie.gameObject.active =
				_textMesh.gameObject.active = value;
		}
	}
	public Profile Profile
	{
		get
		{
			return Services.ProfileManager.ActiveProfile;
		}
	}
	public bool IsLocked { get; set; }
#endregion

#region MonoBehaviour
	public void Start()
	{
		// Starts hidden; Begin is what makes it visible.
		Visible = false;
	}
	void Update()
	{
		// Registration waits for the world service and happens only once.
		if (!isInitialized && Services.World != null)
		{
			Services.World.AddObject(this);
			isInitialized = true;
		}
	}
#endregion

	/// <summary>
	/// Text position saved by Begin and restored by End, because Begin raises the text by 1.75
	/// units while the screen is open.
	/// </summary>
	Vector3 startPosition;
	private bool isInitialized;

	/// <summary>
	/// Must be paired with End, which releases the "tippsie" pause lock and the input binding that
	/// are taken here.
	/// </summary>
	public void Begin()
	{
		PauseMenuController.LockPausing("tippsie");
		Services.HUD.Map.IsLocked = true;
		Services.Player.StopFingMoving();
		Manager.Bind("Tippsie", SkipInput, Layer.Menu);
		Services.HUD.HidePaper();
		Services.HUD.HideTools();
		Services.HUD.HideTippsie();
		Services.HUD.HideMapIcon();
		Visible = true;
		_title.PlayAnim("Title");
		_screen.PlayAnim("Screen");
		_tippsie.PlayAnim("Drunk");
		// GetTip returns a text key, which TextFetcher turns into the displayed string.
		_textMesh.text = Services.TextFetcher.Fetch(GetTip());
		_textMesh.font.material.color = Color.black;
		startPosition = _textMesh.transform.localPosition;
		_textMesh.transform.localPosition = startPosition + new Vector3(0f, 1.75f, 0f);
		Services.HUD.BlinkTippsie = false;
		Pauser.Tippsie();
	}
	
	public void End()
	{
		Pauser.Game();
		_textMesh.transform.localPosition = startPosition;
		Visible = false;
		Manager.Unbind("Tippsie", SkipInput);
		Services.HUD.ShowPaper();
		Services.HUD.ShowTools();
		Services.HUD.ShowTippsie();
		Services.HUD.ShowMapIcon();
		Services.HUD.Map.IsLocked = false;
		PauseMenuController.UnlockPausing("tippsie");
	}
	void SkipInput(InputAction action)
	{
		// Every action other than Pressed is ignored while the screen is open.
		if (action == InputAction.Pressed)
		{
			End();
		}
	}
	/// <summary>
	/// Maps the boss type to a key; for MechaItan the key is TippsieCastleBossPhase followed by the
	/// current phase name, except phase Num, which falls through to null.
	/// </summary>
	string GetAliveBossString(Enemy boss)
	{
		if (boss is TheRuby)
		{
			return "TippsieFireBoss";
		}
		if (boss is TheLichousTurnip)
		{
			return "TippsieIceBoss";
		}
		if (boss is DeerJenny)
		{
			return "TippsiePortalBoss";
		}
		if (boss is Fishbunjin)
		{
			return "TippsieFishbunjin";
		}
		if (boss is MechaItan)
		{
			switch(((MechaItan)boss).CurrentPhase)
			{
			case MechaItan.Phases.Num:
				break;
			default:
				return "TippsieCastleBossPhase" + ((MechaItan)boss).CurrentPhase.ToString();
			}
		}
		// null sends GetTip on to its zone and profile checks.
		return null;
	}
	string GetDeadBossString(Enemy boss)
	{
		if (boss is TheRuby)
		{
			return "TippsieInFireTempleCompleted";
		}
		if (boss is TheLichousTurnip)
		{
			return "TippsieInIceTempleCompleted";
		}
		if (boss is DeerJenny)
		{
			return "TippsieInPortalTempleCompleted";
		}
		if (boss is Fishbunjin)
		{
			return "TippsieFishbunjin";
		}
		if (boss is MechaItan)
		{
			// A defeated MechaItan yields a key only until the artifact is taken.
			if (!Profile.GotArtifact.Value)
			{
				return "TippsieJustBeforeArtifact";
			}
		}
		return null;
	}
	string GetBossString()
	{
		Enemy boss = CurrentBoss;
		if (boss == null)
		{
			return null;
		}
		if (boss.IsAlive)
		{
			return GetAliveBossString(boss);
		}
		else
		{
			return GetDeadBossString(boss);
		}
	}
	/// <summary>
	/// Returns the first Enemy implementing IBoss in the order FindObjectsOfType reports them, or
	/// null when none is present.
	/// </summary>
	Enemy CurrentBoss
	{
		get
		{
			var enemies = FindObjectsOfType(typeof(Enemy));
			foreach (var enemy in enemies)
			{
				if (enemy is IBoss)
				{
					return (Enemy)enemy;
				}
			}
			return null;
		}
	}
	string GetTip()
	{
		string bossString = GetBossString();
		if (!string.IsNullOrEmpty(bossString))
		{
			return bossString;
		}
		// Checks run top to bottom and the first return wins, so an earlier rule hides any later
		// one matching the same state.
		string zoneID = ProgressionTracker.CurrentZone;
		//Check the Artifact progress: 
		//in the Castle, Main Path, Eastern, Western OR Swamp
		if (zoneID == "CASTLE" || zoneID == "MAINPATH" || zoneID == "EASTERN" || zoneID =="WESTERN" || zoneID == "SWAMP")
		{
			if (Profile.DefeatedCastleBoss.Value)
			{
				if (!Profile.GotArtifact.Value)
				{
					return "TippsieDefeatedCastleBossBeforeArtifact";
				}
			}
			if (Profile.GotArtifact.Value)
			{
				return "TippsieAfterGettingArtifactNotInMaster";
			}
		}
		//TUTORIAL
		if (!Profile.EnteredTutorial.Value)
		{
			return "TippsieBeforeTutorial";
		}
		if(!Profile.CompletedTutorial.Value)
		{
			return "TippsieDuringTutorial";
		}
		if (zoneID == "TUTORIAL")
		{
			if(!Profile.EnteredCastle.Value)
			{
				return "TippsieDuringTutorial";
			}
		}
		if (zoneID == "MAINPATH")
		{
			if (!Profile.EnteredCastle.Value)
			{
				return "TippsieAfterTutorial";
			}
		}
		if(zoneID == "MAINPATH")
		{	
			if(Profile.EnteredCastle.Value && !Profile.AnyChestOpen)
			{
				return "TippsieGetBackInCastle";			
			}		
		}
		if(zoneID == "CAVE")
		{
			return "TippsieCave";
		}
		if(zoneID == "HIDDENWEST")
		{
			return "TippsieHiddenWest";
		}
		if(zoneID == "HIDDENEAST")
		{
			return "TippsieHiddenEast";
		}
		if(zoneID == "HIDDENSWAMP")
		{
			return "TippsieHiddenSwamp";
		}
		//WEAPONS
		if(!Profile.AnyWeaponBought)
		{
			if(Profile.VisitedItan.Value && Profile.Gold < 200)
			{
				return "TippsieVisitedItanCantBuy";
			}
		}
		//WARP CHESTS
		if (zoneID == "CASTLE" && !Profile.AnyActiveWarp)
		{
			if(Profile.EnteredCastle.Value)
			{
				return "TippsieEnteredCastleNoPortal";
			}
		}
		if(!Profile.UsedWarp.Value)
		{
			if(Profile.AnyChestOpen)
			{
				return "TippsieOpenedPortalNotUsedYet";
			}
		}
		if (zoneID == "MAINPATH")
		{
			if(Profile.UsedWarp.Value && Profile.AnyChestOpen && !Profile.AnyWeaponBought)
			{
				return "TippsieFirstPortalUsed";
			}
		}
		if (zoneID == "CASTLE")
		{
			if (Profile.UsedWarp.Value && Profile.AnyChestOpen && !Profile.AnyWeaponBought)
			{
				return "TippsieFirstPortalUsed";
			}
		}
		//WEAPONS
		if(!Profile.AnyWeaponBought)
		{
			if(Profile.VisitedItan.Value && Profile.Gold >= 200)
			{
				return "TippsieVisitedItanCanBuy";
			}
		}
		// On the main path, partial weapon sets split on whether another weapon is affordable.
		if(zoneID == "MAINPATH" && Profile.AnyWeaponBought && !Profile.AllWeaponsBought && !Profile.MoneyForAnotherWeapon)
		{
			return "Tippsie1or2ItemsNoMoneyForAnother";
		}
		if(zoneID == "MAINPATH" && Profile.AnyWeaponBought && !Profile.AllWeaponsBought && Profile.MoneyForAnotherWeapon)
		{
			return "Tippsie1or2ItemsMoneyForAnother";
		}
		if(zoneID == "MAINPATH" && Profile.AllWeaponsBought)
		{
			return "TippsieAllItemsOnMainPath";
		}
		if (zoneID == "CASTLE")
		{
			// Castle checks: weapon count with money first, then a single weapon by
			// LatestBoughtTool without money, then owned pairs, then the full set.
			if(Profile.NumWeapons == 1 && Profile.MoneyForAnotherWeapon)
			{
				return "TippsieInCastleWithOneItemAndEnoughMoney";
			}
			if(Profile.NumWeapons == 2 && Profile.MoneyForAnotherWeapon)
			{
				return "TippsieInCastleWithTwoItemsAndEnoughMoney";
			}	
			if(Profile.NumWeapons == 1 && Profile.LatestBoughtTool == "FIRE" && !Profile.MoneyForAnotherWeapon)
			{
				return "TippsieInCastleWithFireSwordNotEnoughMoney";
			}
			if(Profile.NumWeapons == 1 && Profile.LatestBoughtTool == "PORTAL" && !Profile.MoneyForAnotherWeapon)
			{
				return "TippsieInCastleWithPortalWandNotEnoughMoney";
			}
			if(Profile.NumWeapons == 1 && Profile.LatestBoughtTool == "ICE" && !Profile.MoneyForAnotherWeapon)
			{
				return "TippsieInCastleWithIceWandNotEnoughMoney";
			}
			// The three pair blocks cover fire and portal, fire and ice, and portal and ice when
			// money is short; with one weapon, the earlier single-weapon rules have already
			// matched.
			if(!Profile.AllWeaponsBought)
			{
				if(Profile.FireSwordBought.Value)
				{
					if(Profile.PortalWandBought.Value && !Profile.MoneyForAnotherWeapon)
					{
						return "TippsieInCastleWithFireAndPortalNotEnoughMoney";
					}
				}
			}
			if(!Profile.AllWeaponsBought)
			{
				if(Profile.FireSwordBought.Value)
				{
					if(Profile.IceWandBought.Value && !Profile.MoneyForAnotherWeapon)
					{
						return "TippsieInCastleWithFireAndIceNotEnoughMoney";
					}
				}
			}
			if(!Profile.AllWeaponsBought)
			{
				if(Profile.PortalWandBought.Value)
				{
					if(Profile.IceWandBought.Value && !Profile.MoneyForAnotherWeapon)
					{
						return "TippsieInCastleWithPortalAndIceNotEnoughMoney";
					}
				}
			}
			if(Profile.AllWeaponsBought)
			{
				return "TippsieInCastleWithAllItems";
			}	
		}
		//FIRE
		if (zoneID == "FIRE")
		{
			// Each temple has three states from unlocked and cleared; a temple cleared with its
			// item still locked matches none of them and falls through.
			if (!Profile.FireSwordUnlocked.Value)
			{
				if (!Profile.ClearedFireTemple.Value)
				{
					return "TippsieInFireTemple";
				}
			}
			if (Profile.FireSwordUnlocked.Value)
			{
				if (!Profile.ClearedFireTemple.Value)
					return "TippsieInFireTempleAfterItem";
			}
			if (Profile.FireSwordUnlocked.Value)
			{
				if (Profile.ClearedFireTemple.Value)
				{
					return "TippsieInFireTempleCompleted";
				}
			}
		}
		//PORTAL
		if (zoneID == "PORTAL")
		{
			if (!Profile.PortalWandUnlocked.Value)
			{
				if (!Profile.ClearedPortalTemple.Value)
				{
					return "TippsieInPortalTemple";
				}
			}
			if (Profile.PortalWandUnlocked.Value)
			{
				if (!Profile.ClearedPortalTemple.Value)
				{
					return "TippsieInPortalTempleAfterItem";
				}
			}
			if (Profile.PortalWandUnlocked.Value)
			{
				if (Profile.ClearedPortalTemple.Value)
				{
					return "TippsieInPortalTempleCompleted";
				}
			}
		}
		//ICE
		if (zoneID == "ICE")
		{
			if (!Profile.IceWandUnlocked.Value)
			{
				if (!Profile.ClearedIceTemple.Value)
				{
					return "TippsieInIceTemple";
				}
			}
			if (Profile.IceWandUnlocked.Value)
			{
				if (!Profile.ClearedIceTemple.Value)
				{
					return "TippsieInIceTempleAfterItem";
				}
			}
			if (Profile.IceWandUnlocked.Value)
			{
				if (Profile.ClearedIceTemple.Value)
				{
					return "TippsieInIceTempleCompleted";
				}
			}
		}
		//MASTER
		if (zoneID == "MASTER")
		{
			// Before completion, missing weapons come first; with all weapons, losing any one
			// gives the locked hint, otherwise the before-completion hint.
			if (!Profile.CompletedMaster.Value && !Profile.AllWeaponsBought)
			{
				return "TippsieInMasterWithoutAllItems";
			}
			if (!Profile.CompletedMaster.Value && Profile.AllWeaponsBought)
			{
				if (Profile.LostFireSword || Profile.LostIceWand || Profile.LostPortalWand)
				{
					return "TippsieInMasterWithAllItemsLocked";
				}

			}
			if (!Profile.CompletedMaster.Value && Profile.AllWeaponsBought)
			{
				return "TippsieInMasterWithAllItemsBeforeCompletion";
			}
			if (Profile.CompletedMaster.Value)
			{
				return "TippsieInMasterAfterCompletion";
			}
		}
		//WESTERN
		if (zoneID == "WESTERN")
		{
			// Return hints for the three outer zones, reached only when none of the artifact, warp
			// or weapon rules above matched.
			if (!Profile.ReturnedFromFireTemple.Value)
			{
				return "TippsieInWesternOnTheWayBack";
			}
			if (Profile.ReturnedFromFireTemple.Value)
			{
				return "TippsieInWesternAfterGettingBack";
			}
		}
		//EASTERN
		if (zoneID == "EASTERN")
		{
			if (!Profile.ReturnedFromPortalTemple.Value)
			{
				return "TippsieInEasternOnTheWayBack";
			}
			if (Profile.ReturnedFromPortalTemple.Value)
			{
				return "TippsieInEasternAfterGettingBack";
			}
		}
		//SWAMP
		if (zoneID == "SWAMP")
		{
			if (!Profile.ReturnedFromIceTemple.Value)
			{
				return "TippsieInSwampOnTheWayBack";
			}
			if (Profile.ReturnedFromIceTemple.Value)
			{
				return "TippsieInSwampAfterGettingBack";
			}
		}
		// Fallback key when no rule matched.
		return "TippsieInvalid";
	}
	#region Transitions
	/// <summary>
	/// Closing here lets End restore the HUD and release the pause lock before the room changes.
	/// </summary>
	public void PreRoomTransitionBegin(ITransportationObject triggeredObject, bool restartingRoom)
	{
		if (Visible)
		{
			End();
		}
		IsLocked = true;
	}
	public void PreRoomTransitionTick(float f)
	{
	}
	public void PreRoomTransitionEnd()
	{
		IsLocked = false;
	}
	public void RoomTransitionBegin(ITransportationObject triggeredObject)
	{
		if (Visible)
		{
			End();
		}
		IsLocked = true;
	}
	public void RoomTransitionTick(float f)
	{
	}
	public void RoomTransitionEnd()
	{
		IsLocked = false;
	}
	public void ZoneTransitionBegin(World.Interfaces.ITransportationObject triggeredObject, bool restartingRoom)
	{
		// ProgressionTracker is told about the zone change, bracketed by this call and the one in
		// ZoneTransitionEnd.
		ProgressionTracker.ZoneTransitionBegin();
		if (Visible)
		{
			End();
		}
		IsLocked = true;
	}
	public void ZoneTransitionFadeOutTick(float f)
	{
	}
	public void ZoneTransitionFadeOutEnd()
	{
	}
	public void ZoneTransitionFadeInBegin()
	{
	}
	public void ZoneTransitionFadeInTick(float f)
	{
	}
	public void ZoneTransitionEnd()
	{
		ProgressionTracker.ZoneTransitionEnd();
		IsLocked = false;
	}
	#endregion
}
