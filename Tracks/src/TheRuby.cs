/*
 * Builds the fire temple boss's sprite when its visuals are made and registers itself as
 * CurrentBoss, which OnDeath clears again; body contact bumps the player, and its IBoss members
 * give fixed answers.
 */
using Core;
using Core.Collision;
using UnityEngine;
using World;
using World.Interfaces;

/// <summary>
/// The fire temple boss. As it stands it spawns as every enemy does and hurts on contact; its fight is not
/// written.
/// </summary>
public class TheRuby : Enemy, IBoss
{
	private SpriteAnimation sprite;

	public override ObjectType Type { get { return ObjectType.TheRuby; } }
	public override SpriteAnimation Sprite { get { return sprite; } }

	public override void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		base.CreateVisuals(tilePosition, owningRoom);
		sprite = Services.AnimationManager.CreateAnimation("TheRuby", transform);
		// The sprite must be created first, since Set is given its GameObject.
		Set(Constants.TheRuby, sprite.GameObject);
		CurrentBoss = this;
	}

	public override void Cleanup()
	{
		base.Cleanup();
		sprite.Destroy();
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		CurrentBoss = null;
	}

	protected override void OnBodyCollision(RectCollider self, RectCollider other)
	{
		base.OnBodyCollision(self, other);
		BumpPlayer(self, other);
	}

	#region IBoss implementation
	/// <summary>
	/// The camera is pointed at the boss's own 2D position.
	/// </summary>
	public Vector2 CameraPosition { get { return Position2D.Position; } }
	/// <summary>
	/// The intro always counts as done, and no death animation ever runs.
	/// </summary>
	public bool IntroCutsceneDone { get { return true; } }
	public bool DeathAnimationIsRunning { get { return false; } }
	public void OnDeathCameraMovementDone() { }
	public void OnDeathCameraArrived() { }
	#endregion
}
