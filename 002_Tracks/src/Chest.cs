using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;
using World.Settings;

/// <summary>
/// A chest holding its prize (a ChestPrize value). It registers itself as the castle boss's chest,
/// which the boss throws in and then activates.
/// </summary>
public class Chest : PrefabListItem, IChest
{
	[SerializeField] private RectCollider _collider;

	private SpriteAnimation sprite;

	public override ObjectType Type { get { return ObjectType.Chest; } }
	public Transform Transform { get { return transform; } }
	public int Contents { get; set; }
	public SpriteAnimation Sprite { get { return sprite; } }
	public RectCollider Collider { get { return _collider; } }

	/// <summary>
	/// The card of a card prize, counted from ChestPrize.CardStart.
	/// </summary>
	public int CardIndex { get { return Contents - (int)ChestPrize.CardStart; } }

	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		Position2D.Set2DPositionAutoDepth(transform, tilePosition);
		sprite = Services.AnimationManager.CreateAnimation("Chest", transform);
		sprite.Play(Profile.ActiveProfile.IsChestOpen(owningRoom) ? "Open" : "Closed");
		_collider.Tag = this;
		MechaItan.Chest = this;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		sprite.Destroy();
	}

	/// <summary>
	/// Makes a thrown-in chest solid.
	/// </summary>
	public void Activate()
	{
		_collider.Register();
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }

	public void EnterTransitionEnd()
	{
		_collider.CollisionCallback += Collided;
		_collider.Register();
	}

	public void PreExitBegin()
	{
		_collider.CollisionCallback -= Collided;
		_collider.Unregister();
	}

	public void PreExitTick(float f) { }
	public void PreExitEnd() { }
	public void ExitTransitionBegin() { }
	public void ExitTransitionTick(float f) { }
	public void ExitTransitionEnd() { }

	private void Collided(RectCollider self, RectCollider other)
	{
		if (other.Tag is MeleeWeapon)
		{
			Open();
		}
	}

	/// <summary>
	/// Opens the chest and hands out its prize (Pauser.Chest and the InfoScreen for items, gold
	/// for coins, then Profile.OpenChestInCurrentRoom).
	/// </summary>
	private void Open()
	{
		throw new System.NotImplementedException();
	}
}
