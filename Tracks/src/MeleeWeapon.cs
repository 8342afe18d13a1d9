using System.Collections;
using Coroutines;
using Core;
using Core.Collision;
using UnityEngine;

/// <summary>
/// A swung weapon: its attack collider, tagged with the weapon, is out in front of the player
/// between AttackColliderBegin and AttackColliderEnd of a swing, and hurts the enemies it touches.
/// As it stands it is the fire sword, which always burns; Stick reads its own settings.
/// </summary>
public class MeleeWeapon : Tool
{
	[SerializeField] private RectCollider _attackCollider;

	private ICoroutineID swingCoroutine;

	public virtual bool IsBurning { get { return true; } }
	public bool IsAttacking { get { return swingCoroutine != null; } }

	protected virtual int Damage { get { return Constants.FireSword.Damage; } }
	protected virtual float ColliderBegin { get { return Constants.FireSword.AttackColliderBegin; } }
	protected virtual float ColliderEnd { get { return Constants.FireSword.AttackColliderEnd; } }
	protected override float Cooldown { get { return Constants.FireSword.Cooldown; } }

	void Awake()
	{
		_attackCollider.Tag = this;
		_attackCollider.CollisionCallback += Hit;
	}

	/// <summary>
	/// Swings toward the direction around the given centre; ignored while a swing is running.
	/// </summary>
	public void Attack(Direction direction, Vector2 center)
	{
		if (swingCoroutine == null)
		{
			swingCoroutine = Services.CoroutineManager.StartCoroutine(Swing(direction, center), id => swingCoroutine = null, CoroutineLayer.Player);
		}
	}

	private IEnumerator Swing(Direction direction, Vector2 center)
	{
		yield return Core.Utility.Coroutines.WaitForTime(ColliderBegin);

		// The collider is a tile-sized box just in front of the centre.
		Vector2 size = new Vector2(_attackCollider.Width, _attackCollider.Height);
		_attackCollider.Position = center + Core.Utility.Position.GetVectorFromDirection(direction) * 0.75f - size * 0.5f;
		_attackCollider.Register();
		yield return Core.Utility.Coroutines.WaitForTime(ColliderEnd - ColliderBegin);

		_attackCollider.Unregister();
		yield return Core.Utility.Coroutines.WaitForTime(Mathf.Max(0f, Cooldown - ColliderEnd));
	}

	/// <summary>
	/// Enemy colliders are tagged with their Character; the hit pushes away from the weapon. A
	/// blockable enemy that can block blocks a hit on its body; its hurt box, where it has one, is hit.
	/// </summary>
	protected virtual void Hit(RectCollider self, RectCollider other)
	{
		Character character = other.Tag as Character;
		IBlockableEnemy blockable = character != null ? character.Owner as IBlockableEnemy : null;
		if (blockable != null && blockable.CanBlock && other == character.Collider)
		{
			blockable.Block();
		}
		else if (character != null && character.Owner is Enemy)
		{
			Vector2 force = (other.Center - self.Center).normalized * Constants.Player.AttackKnockBackStrength;
			character.TakeDamage(Damage, force, IsBurning ? DamageType.Fire : DamageType.Stick);
		}
	}
}
