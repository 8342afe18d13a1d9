using Core;
using Core.Collision;
using UnityEngine;

/// <summary>
/// The portal wand's shot. Hitting the placed portal block teleports the player onto it; hitting
/// anything that can be teleported sends that to the block. It ends on its first collision.
/// </summary>
public class TeleportWandBullet : Projectile
{
	protected override Core.ConstantTypes.Projectile Data { get { return Constants.TeleportWandBullet; } }

	protected override void Collided(RectCollider self, RectCollider other)
	{
		TeleportTarget target = Services.Player.ActiveTeleportTarget;
		if (target != null && target.CanTeleport)
		{
			if ((other.CollisionTags & CollisionTags.TeleportTarget) != 0)
			{
				target.Teleport(Services.Player.Character.Collider);
			}
			else if (other.Tag is ITeleportable)
			{
				target.Teleport(other);
			}
		}
		Remove();
	}
}
