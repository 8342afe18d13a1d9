/*
 * A titan enemy whose sprite belongs to a TitanAnimator made in CreateVisuals. Sprite, OnSpawn,
 * Stop and Cleanup all reach through that animator, so CreateVisuals must run before any of them.
 * On spawn it hands ChasePlayer the animator's Look, and each body collision bumps the player.
 */
using System.Collections;
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// A titan the castle boss throws in: it walks straight at the player and hurts on contact.
/// </summary>
public class Titan : Enemy
{
	public override ObjectType Type { get { return ObjectType.Titan; } }
	public TitanAnimator TheAnimator { get; private set; }
	public override SpriteAnimation Sprite { get { return TheAnimator.Sprite; } }

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
		TheAnimator = new TitanAnimator();
		TheAnimator.Create("Titan", transform);
		Set(Constants.Titan, TheAnimator.Sprite.GameObject);
	}

	public override void Cleanup()
	{
		base.Cleanup();
		TheAnimator.Sprite.Destroy();
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		ChasePlayer(TheAnimator.Look);
	}

	public override void Stop()
	{
		base.Stop();
		// Stopping only hides the sprite and keeps it; Cleanup is what destroys it.
		Sprite.Visible = false;
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other)
	{
		base.OnBodyCollision(self, other);
		BumpPlayer(self, other);
	}
}
