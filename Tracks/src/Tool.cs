using System.Collections;
using Coroutines;
using Core;
using UnityEngine;

/// <summary>
/// One of the player's tools. It is usable only once the active profile has it and has not lost
/// it; the stick is always usable.
/// </summary>
public class Tool : MonoBehaviour
{
	[SerializeField] private ETool _tool;

	private float readyTime;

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

	protected ETool Kind { get { return _tool; } }

	/// <summary>
	/// While set, the tool button shows its locked art.
	/// </summary>
	public bool TemporaryBlock { get; private set; }

	/// <summary>
	/// Seconds after a use before the tool can be used again.
	/// </summary>
	protected virtual float Cooldown { get { return 0f; } }

	/// <summary>
	/// Uses an unlocked tool toward the direction from the position, once its cooldown is over.
	/// </summary>
	public void Use(Direction direction, Vector2 position)
	{
		if (IsUnlocked && Time.time >= readyTime)
		{
			readyTime = Time.time + Cooldown;
			Services.CoroutineManager.StartCoroutine(Using(direction, position), null, CoroutineLayer.Player);
		}
	}

	protected virtual IEnumerator Using(Direction direction, Vector2 position)
	{
		yield break;
	}
}
