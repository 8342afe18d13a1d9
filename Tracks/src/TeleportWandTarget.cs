using System.Collections;
using Core;
using Core.Utility;
using UnityEngine;

/// <summary>
/// The portal block tool: after PlacementDelay it lays a flat TeleportTarget on the player's tile,
/// which inflates into a pushable block once the player has stepped off it.
/// </summary>
public class TeleportWandTarget : Tool
{
	[SerializeField] private TeleportTarget _targetPrefab;

	protected override float Cooldown { get { return Constants.TeleportWandTarget.Cooldown; } }

	protected override IEnumerator Using(Direction direction, Vector2 position)
	{
		yield return Core.Utility.Coroutines.WaitForTime(Constants.TeleportWandTarget.PlacementDelay);
		TeleportTarget target = (TeleportTarget)Instantiate(_targetPrefab);
		target.Position = position.ToTilePosition().ToWorldPosition();
		Services.Player.SetActiveTeleportTarget(target);
	}
}
