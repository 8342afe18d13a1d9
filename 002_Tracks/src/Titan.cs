using System.Collections;
using Coroutines;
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
	private ICoroutineID moveCoroutine;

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
		moveCoroutine = Services.CoroutineManager.StartCoroutine(ChasePlayer(TheAnimator.Look));
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();
		moveCoroutine.Stop();
		moveCoroutine = null;
	}

	public override void Stop()
	{
		base.Stop();
		Sprite.Visible = false;
		moveCoroutine.Stop();
		moveCoroutine = null;
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		moveCoroutine.Stop();
		moveCoroutine = null;
	}

	protected override void OnFreeze()
	{
		base.OnFreeze();
		moveCoroutine.Pause();
	}

	protected override void OnThaw()
	{
		base.OnThaw();
		if (moveCoroutine != null)
		{
			moveCoroutine.Resume();
		}
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other)
	{
		base.OnBodyCollision(self, other);
		BumpPlayer(self, other);
	}
}
