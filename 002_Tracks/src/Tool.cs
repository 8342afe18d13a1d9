using UnityEngine;

/// <summary>
/// One of the player's tools. It is usable only once the active profile has it and has not lost
/// it; the stick is always usable.
/// </summary>
public class Tool : MonoBehaviour
{
	[SerializeField] private ETool _tool;

	public bool IsUnlocked
	{
		get
		{
			Profile profile = Profile.ActiveProfile;
			switch (_tool)
			{
				case ETool.FireSword:
					return profile.FireSwordUnlocked.Value && !profile.LostFireSword;
				case ETool.TeleportWand:
					return profile.PortalWandUnlocked.Value && !profile.LostPortalWand;
				case ETool.IceWand:
					return profile.IceWandUnlocked.Value && !profile.LostIceWand;
				default:
					return true;
			}
		}
	}

	public bool Unlocked { get { return IsUnlocked; } }

	/// <summary>
	/// While set, the tool button shows its locked art.
	/// </summary>
	public bool TemporaryBlock { get; private set; }
}
