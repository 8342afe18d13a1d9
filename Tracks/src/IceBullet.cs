using Core;
using Core.Collision;
using UnityEngine;

/// <summary>
/// The ice wand's shot. Its collider carries the IceBullet tag, by which push blocks, portal
/// blocks, the old man and torches freeze or go out on their own; it freezes the enemy it hits,
/// and the wall it hits gets an ice mirror. It ends on its first collision.
/// </summary>
public class IceBullet : Projectile
{
	[SerializeField] private IceMirror _iceMirrorPrefab;

	protected override Core.ConstantTypes.Projectile Data { get { return Constants.IceBullet; } }

	protected override void Collided(RectCollider self, RectCollider other)
	{
		Character character = other.Tag as Character;
		if (character != null && character.Owner is Enemy)
		{
			((Enemy)character.Owner).Freeze();
		}
		else if ((other.CollisionTags & CollisionTags.Wall) != 0)
		{
			Direction direction = Core.Utility.Position.GeneralDirectionFromVector(velocity);
			((IceMirror)Instantiate(_iceMirrorPrefab)).Freeze(other.Position, direction);
		}
		Remove();
	}
}
