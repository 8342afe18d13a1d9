using System.Collections;
using Core;
using UnityEngine;

/// <summary>
/// The ice wand or the portal wand: after its BulletCreationDelay it shoots its bullet (an
/// IceBullet or a TeleportWandBullet) the way the player faces.
/// </summary>
public class Wand : Tool
{
	[SerializeField] private Projectile _bulletPrefab;

	protected override float Cooldown { get { return Kind == ETool.IceWand ? Constants.IceWand.Cooldown : Constants.TeleportWand.Cooldown; } }

	protected override IEnumerator Using(Direction direction, Vector2 position)
	{
		yield return Core.Utility.Coroutines.WaitForTime(Kind == ETool.IceWand ? Constants.IceWand.BulletCreationDelay : Constants.TeleportWand.BulletCreationDelay);
		((Projectile)Instantiate(_bulletPrefab)).Fire(Core.Utility.Position.GetVectorFromDirection(direction), position);
	}
}
